namespace IXRIRIX.Common.Platform
{
    public interface ISound
    {
        void Play(bool loop);

        void Stop();
    }
}
