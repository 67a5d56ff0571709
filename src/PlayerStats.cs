/// <summary>
/// An entity that adds hunger, thirst and oxygen stats, each starting as a new Stat.
/// </summary>
public class PlayerStats : Network_Entity
{
    public Stat stat_hunger = new Stat();
    public Stat stat_thirst = new Stat();
    public Stat stat_oxygen = new Stat();
}
