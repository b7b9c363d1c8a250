/*
 * Wraps one FMOD Studio event path. Play looks up the event description lazily and starts an
 * instance, Stop ends and releases that instance, and SetParameter and IsPlaying act only on the
 * current instance. One-shot events get a new instance on every Play, while other events reuse and
 * restart the same instance until Stop.
 */
using FMOD;
using FMOD.Studio;

using FMODUnity;

using UnityEngine;

[System.Serializable]
public class FMODEventWrapper
{
	[EventRef]
	public string Event = "";

	public EventDescription EventDescription
	{
		get { return _eventDescription; }
	}

	public EventInstance EventInstance
	{
		get { return _eventInstance; }
	}


	public bool AllowFadeout = false;

	private EventDescription _eventDescription;
	private EventInstance _eventInstance;

	public static bool isQuitting;
	
	public FMODEventWrapper(string eventName)
	{
		Event = eventName;
	}

	public static void Destroy()
	{
	}
	
	private void Lookup()
	{
		_eventDescription = RuntimeManager.GetEventDescription(Event);
	}

	public FMODEventWrapper Play()
	{
		if (string.IsNullOrEmpty(Event))
		{
			return this;
		}

		// A failed lookup logs the error and leaves the description invalid, so the next Play
		// tries again.
		if (!_eventDescription.isValid())
		{
			try
			{
				Lookup();
			}
			catch (EventNotFoundException e)
			{
				UnityEngine.Debug.LogError(e);
				return this;
			}
		}

		bool oneShot = false;

		// Names that start with "snapshot" skip the one-shot query and are treated as reusable.
		if (!Event.StartsWith("snapshot", System.StringComparison.OrdinalIgnoreCase))
		{
			_eventDescription.isOneshot(out oneShot);
		}


		bool is3D;
		_eventDescription.is3D(out is3D);

		if (oneShot)
		{
			// assume fire and forget
			if (_eventInstance.isValid())
			{
				_eventInstance.release();
				_eventInstance.clearHandle();
			}
		}

		if (!_eventInstance.isValid())
		{
			_eventDescription.createInstance(out _eventInstance);
		}

		_eventInstance.start();

		return this;
	}

	/// <summary>
	/// Clears the handle after release so the next Play creates a fresh instance.
	/// </summary>
	public void Stop()
	{
		if (_eventInstance.isValid())
		{
			_eventInstance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);

			_eventInstance.release();
			_eventInstance.clearHandle();

		}
	}

	public void SetParameter(string name, float value)
	{
		if (_eventInstance.isValid())
		{
			_eventInstance.setParameterValue(name, value);
		}
	}
	
	public bool IsPlaying()
	{
		PLAYBACK_STATE playbackState;
		if (_eventInstance.isValid())
		{
			_eventInstance.getPlaybackState(out playbackState);
			// Any state but STOPPED counts as playing, including starting and stopping.
			return playbackState != PLAYBACK_STATE.STOPPED;
		}
		return false;
	}
}
