//the scene's global sc_AudioDictionary (the one marked Global), where SoundsManager finds its clips
public static class AudioDictionary
{
	public static sc_AudioDictionary instance;
}
