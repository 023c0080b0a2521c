// Stand-in for the Orthello 2D sprite framework: the sprite, animation and sprite-sheet classes the game
// calls. It is a plain working replacement: nothing is drawn; a sprite keeps its position, size and look
// on its transform and fields, and an animation plays for a fixed time.
using UnityEngine;

public class OTObject : MonoBehaviour
{
    public delegate void ObjectDelegate(OTObject owner);

    // The x and y of the local position; z is kept.
    public Vector2 position
    {
        get
        {
            Vector3 p = transform.localPosition;
            return new Vector2(p.x, p.y);
        }
        set
        {
            Vector3 p = transform.localPosition;
            transform.localPosition = new Vector3(value.x, value.y, p.z);
        }
    }

    // The x and y of the local scale; z is kept.
    public Vector2 size
    {
        get
        {
            Vector3 s = transform.localScale;
            return new Vector2(s.x, s.y);
        }
        set
        {
            Vector3 s = transform.localScale;
            transform.localScale = new Vector3(value.x, value.y, s.z);
        }
    }

    // Degrees; only stored.
    public float rotation;

    // Input is on when the box collider of this object is enabled.
    public bool registerInput
    {
        get
        {
            BoxCollider box = GetComponent<BoxCollider>();
            return box != null && box.enabled;
        }
        set
        {
            BoxCollider box = GetComponent<BoxCollider>();
            if (box != null)
            {
                box.enabled = value;
            }
        }
    }
}

public class OTSprite : OTObject
{
    public Texture image;
    public Color tintColor = Color.white;
    public float alpha = 1f;
    public bool flipHorizontal;
}

public class OTAnimation : MonoBehaviour
{
    // Seconds one play lasts.
    public float duration = 1f;
}

public class OTAnimatingSprite : OTSprite
{
    public OTAnimation animation;
    public bool looping;
    public ObjectDelegate onAnimationFinish;
    public ObjectDelegate onAnimationFrame;

    private string frameset;
    private bool playing;
    private float playTime;

    // Setting a different frameset starts a new play.
    public string animationFrameset
    {
        get { return frameset; }
        set
        {
            if (value == frameset)
            {
                return;
            }
            frameset = value;
            Play();
        }
    }

    public bool isPlaying
    {
        get { return playing; }
    }

    // Parts of animations are not played here.
    public bool isPlayingPartly
    {
        get { return false; }
    }

    public void Play()
    {
        playing = true;
        playTime = 0f;
        if (onAnimationFrame != null)
        {
            onAnimationFrame(this);
        }
    }

    // Ends the play without a finish call.
    public void Stop()
    {
        playing = false;
    }

    private float PlayDuration()
    {
        return animation != null ? animation.duration : 1f;
    }

    private void Update()
    {
        if (!playing)
        {
            return;
        }

        playTime += Time.deltaTime;
        if (onAnimationFrame != null)
        {
            onAnimationFrame(this);
        }

        // A handler may have stopped or restarted the play.
        if (!playing)
        {
            return;
        }

        float duration = PlayDuration();
        if (playTime < duration)
        {
            return;
        }

        if (looping)
        {
            playTime -= duration;
            return;
        }

        playing = false;
        if (onAnimationFinish != null)
        {
            onAnimationFinish(this);
        }
    }
}

public class OTSpriteSheet : MonoBehaviour
{
    public Texture texture;
}
