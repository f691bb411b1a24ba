// Stand-in for Everyplay, the video-recording service: it is always ready, records nothing and shows nothing.
// StopRecording raises RecordingStopped; PlayLastRecording raises WasClosed at once.
using System;

public static class Everyplay
{
	static bool s_Recording;

	public static event Action<bool> ReadyForRecording;
	public static event Action RecordingStopped;
	public static event Action<int> UploadDidComplete;
	public static event Action WasClosed;

	public static bool IsReadyForRecording()
	{
		return true;
	}

	public static bool IsRecording()
	{
		return s_Recording;
	}

	public static void StartRecording()
	{
		s_Recording = true;
	}

	public static void StopRecording()
	{
		s_Recording = false;
		RecordingStopped?.Invoke();
	}

	public static void PlayLastRecording()
	{
		WasClosed?.Invoke();
	}
}
