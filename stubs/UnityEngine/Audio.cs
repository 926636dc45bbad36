// Stand-in for UnityEngine's audio (Unity is not available here): nothing is played.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public float pitch { get; set; } = 1f;
        public void Play() { }
        public void Stop() { }
    }
}
