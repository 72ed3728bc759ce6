/// <summary>
/// Empty marker that AudioSystem publishes whenever a music or effects mute preference changes.
/// </summary>
public class AudioMuteEvent
{

}
