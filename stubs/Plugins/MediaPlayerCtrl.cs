// Plain stand-in for the MediaPlayerCtrl video device plug-in: loads size and duration from the video host, plays on game time.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE
    {
        NOT_READY,
        READY,
        END,
        PLAYING,
        PAUSED,
        STOPPED,
        ERROR
    }

    public enum MEDIAPLAYER_ERROR
    {
        MEDIA_ERROR_UNKNOWN,
        MEDIA_ERROR_IO
    }

    public delegate void VideoEnd();
    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    public VideoEnd OnEnd;
    public VideoError OnVideoError;

    private MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    private int width, height, duration;
    private float position;

    /// <summary>
    /// Here loading only fetches a JSON reply with width, height and duration and marks the player
    /// ready; the plug-in opens and decodes the video itself, while this stub never shows a frame.
    /// </summary>
    public void Load(string url)
    {
        UnLoad();
        var www = new WWW(url);
        if (!string.IsNullOrEmpty(www.error))
        {
            state = MEDIAPLAYER_STATE.ERROR;
            if (OnVideoError != null)
            {
                OnVideoError(MEDIAPLAYER_ERROR.MEDIA_ERROR_UNKNOWN, MEDIAPLAYER_ERROR.MEDIA_ERROR_IO);
            }
            return;
        }
        var info = new JSONObject(www.text);
        width = (int)info.GetField("width").n;
        height = (int)info.GetField("height").n;
        duration = (int)info.GetField("duration").n;
        state = MEDIAPLAYER_STATE.READY;
    }

    public void Play()
    {
        if (state != MEDIAPLAYER_STATE.NOT_READY && state != MEDIAPLAYER_STATE.ERROR)
        {
            if (state == MEDIAPLAYER_STATE.END)
            {
                position = 0f;
            }
            state = MEDIAPLAYER_STATE.PLAYING;
        }
    }

    public void Pause()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING)
        {
            state = MEDIAPLAYER_STATE.PAUSED;
        }
    }

    public void Stop()
    {
        if (state == MEDIAPLAYER_STATE.PLAYING || state == MEDIAPLAYER_STATE.PAUSED)
        {
            state = MEDIAPLAYER_STATE.STOPPED;
            position = 0f;
        }
    }

    public void UnLoad()
    {
        state = MEDIAPLAYER_STATE.NOT_READY;
        width = height = duration = 0;
        position = 0f;
    }

    public void SeekTo(int ms)
    {
        position = System.Math.Clamp(ms, 0, duration);
    }

    public int GetSeekPosition()
    {
        return (int)position;
    }

    public int GetDuration()
    {
        return duration;
    }

    public int GetVideoWidth()
    {
        return width;
    }

    public int GetVideoHeight()
    {
        return height;
    }

    public MEDIAPLAYER_STATE GetCurrentState()
    {
        return state;
    }

    private void Update()
    {
        if (state != MEDIAPLAYER_STATE.PLAYING)
        {
            return;
        }
        position += Time.deltaTime * 1000f;
        if (position >= duration)
        {
            position = duration;
            state = MEDIAPLAYER_STATE.END;
            if (OnEnd != null)
            {
                OnEnd();
            }
        }
    }
}
