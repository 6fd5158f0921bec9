/*
 * Display data for one group chat participant. A null Nick falls back to the Id, but an empty Nick
 * is kept.
 */
using static IXRIRIX.Common.Device.GroupChat;

namespace IXRIRIX.Presentation.ViewModels
{
    public class ParticipantViewModel
    {

        public ParticipantViewModel(Participant p)
        {
            Id = p.Id;
            DisplayName = p.Nick ?? p.Id;
        }

        public string DisplayName { get; set; }
        public string Id { get; set; }
    }
}
