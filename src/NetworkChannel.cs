/// <summary>
/// The Steam P2P channels in use; there is only the game channel.
/// </summary>
public enum NetworkChannel
{
    Channel_Game
}
