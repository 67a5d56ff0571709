/*
 * Registers itself and keeps the index of the current weather, accepting a new index only when it
 * falls inside the weathers list. The message carries an index and an instant flag to others.
 */
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
    [SerializeField] private string[] weathers = { "Calm", "Rain", "Storm" };
    /// <summary>
    /// Starts at 0, the first weather in the list.
    /// </summary>
    private int currentWeatherIndex;

    private void Awake()
    {
        ComponentManager<WeatherManager>.Value = this;
    }

    public int GetCurrentWeatherIndex()
    {
        return currentWeatherIndex;
    }

    /// <summary>
    /// An index outside the weathers (such as -1, nothing saved) keeps the current weather.
    /// </summary>
    public void SetWeather(int weatherIndex, bool instant)
    {
        // With the three default weathers, indices 0 to 2 are taken and 3 is ignored.
        if (weatherIndex >= 0 && weatherIndex < weathers.Length)
        {
            currentWeatherIndex = weatherIndex;
        }
    }
}

[System.Serializable]
public class Message_WeatherManager_SetWeather : Message_NetworkBehaviour
{
    public int weatherIndex;
    public bool instant;

    public Message_WeatherManager_SetWeather(Messages type, MonoBehaviour_Network behaviour, int weatherIndex, bool instant) : base(type, behaviour)
    {
        this.weatherIndex = weatherIndex;
        this.instant = instant;
    }
}
