// Stand-in for the game engine's API (not the engine): renderers, sprites, camera, animation, audio, canvas.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Vector2 size;
        public int sortingOrder;

        public override Bounds bounds
        {
            get
            {
                Vector2 s = size;
                if (s == Vector2.zero && sprite != null)
                    s = sprite.size;
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(s.x * Mathf.Abs(scale.x), s.y * Mathf.Abs(scale.y), 0));
            }
        }
    }

    public class Sprite : Object
    {
        public Vector2 size;

        public Sprite(string name, Vector2 size)
        {
            this.name = name;
            this.size = size;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                GameObject go = GameObject.FindWithTag("MainCamera");
                return go ? go.GetComponent<Camera>() : null;
            }
        }

        /// <summary>
        /// Assumes an orthographic, unrotated camera and returns the given z unchanged, unlike
        /// Unity, where z is a distance in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = Screen.height / 2f;
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (position.x - Screen.width / 2f) / halfHeight * orthographicSize,
                cam.y + (position.y - halfHeight) / halfHeight * orthographicSize, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(position);
            origin.z = transform.position.z;
            return new Ray(origin, Vector3.forward);
        }
    }

    public class Animator : Behaviour
    {
        public List<string> triggers = new List<string>();
        public List<string> trueBools = new List<string>();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        public void SetBool(string name, bool value)
        {
            trueBools.Remove(name);
            if (value)
                trueBools.Add(name);
        }
    }

    public class Animation : Behaviour
    {
        public string playedClip;

        /// <summary>
        /// Always returns true, unlike Unity, which returns false when the clip can't be played.
        /// </summary>
        public bool Play(string animation)
        {
            playedClip = animation;
            return true;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Only logs the clip's name; nothing is played.
        /// </summary>
        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("Sound: " + clip.name);
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    public class CanvasRenderer : Component
    {
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }
}
