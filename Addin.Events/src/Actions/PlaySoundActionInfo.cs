/*
 * Plays a sound file through the host. It keeps the host and the handle returned by PlaySound, so
 * a new play or Dispose can stop the earlier sound.
 */
using System;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Logging;

namespace Addin.Events.Actions
{
    public class PlaySoundActionInfo : ActionInfo, IDisposable
    {
        public PlaySoundActionInfo()
            : base(ActionType.PlaySound)
        {
        }

        public string FileName { get; set; }

        /// <summary>
        /// Holds the host that started the current sound together with its handle. It is null when
        /// nothing is playing.
        /// </summary>
        private Tuple<IAddinHost, string> _playingSound;

        public override void Execute(BaseEventsAddin addin, CalculatedActionObject actionObject)
        {
            try
            {
                // Stops any sound this action started before, so repeated triggers do not overlap.
                // An exception from the host is logged and not rethrown.
                StopSound();
                _playingSound = new Tuple<IAddinHost, string>(addin.AddinHost, addin.AddinHost.PlaySound(FileName));
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        private void StopSound()
        {
            if (_playingSound == null)
                return;

            _playingSound.Item1.StopSound(_playingSound.Item2);
            _playingSound = null;
        }

        public void Dispose()
        {
            StopSound();
        }

    }
}
