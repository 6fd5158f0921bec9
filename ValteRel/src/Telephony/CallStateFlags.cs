/*
 * Holds the per-call state of a telephony call in plain fields. Each field is read and written
 * through a pair of same-named overloads: the parameterless one returns the value and the one
 * taking an argument replaces it. No setter validates its input or looks at another field, so
 * callers must keep the values consistent themselves. SetConference is the only method that writes
 * two fields at once. Reset returns every field to its default, which leaves the object equal to a
 * freshly constructed one so it can be reused for another call.
 */
using System;

namespace Telephony
{
    /// <summary>
    /// Flags and values describing the state of a call
    /// </summary>
    class CallStateFlags
    {
        /// <summary>
        /// None of the fields has an initializer, so a new instance starts with every int at 0 and
        /// every bool false, the same state that Reset restores.
        /// </summary>
        int index_;
        bool isSilenced_;
        bool isDropped_;
        bool isLocked_;
        int conferenceId_;
        bool isConference_;
        bool isOnHold_;
        int priority_;
        int position_;
        bool isVideo_;
        bool isRecording_;
        bool isSecure_;
        bool isRemote_;

        public bool IsOnHold()
        {
            return isOnHold_;
        }
        public void IsOnHold(bool isOnHold)
        {
            isOnHold_ = isOnHold;
        }
        public bool IsConference()
        {
            return isConference_;
        }
        public int ConferenceId()
        {
            return conferenceId_;
        }
        /// <summary>
        /// Writes the flag and the id together; passing false with a nonzero id is accepted as is,
        /// and ConferenceId keeps returning that id.
        /// </summary>
        public void SetConference(bool isConference, int conferenceId)
        {
            isConference_ = isConference;
            conferenceId_ = conferenceId;
        }
        public void Priority(int priority)
        {
            priority_ = priority;
        }
        public int Priority()
        {
            return priority_;
        }
        public void Position(int position)
        {
            position_ = position;
        }
        public int Position()
        {
            return position_;
        }
        public bool IsRecording()
        {
            return isRecording_;
        }
        public void IsRecording(bool isRecording)
        {
            isRecording_ = isRecording;
        }
        public bool IsSecure()
        {
            return isSecure_;
        }
        public void IsSecure(bool isSecure)
        {
            isSecure_ = isSecure;
        }
        public bool IsVideo()
        {
            return isVideo_;
        }
        public void IsVideo(bool isVideo)
        {
            isVideo_ = isVideo;
        }
        public bool IsRemote()
        {
            return isRemote_;
        }
        public void IsRemote(bool isRemote)
        {
            isRemote_ = isRemote;
        }
        /// <summary>
        /// To clear 
        /// </summary>
        public void Reset()
        {
            // All thirteen fields are cleared here; a field added to the class must also be added
            // to this list, or its value will survive a reset.
            index_ = 0;
            isSilenced_ = false;
            isDropped_ = false;
            isLocked_ = false;
            conferenceId_ = 0;
            isConference_ = false;
            isOnHold_ = false;
            priority_ = 0;
            position_ = 0;
            isVideo_ = false;
            isRecording_ = false;
            isSecure_ = false;
            isRemote_ = false;
        }
        public void Index(int index)
        {
            index_ = index;
        }
        public int Index()
        {
            return index_;
        }
        public void IsSilenced(bool isSilenced)
        {
            isSilenced_ = isSilenced;
        }
        public bool IsSilenced()
        {
            return isSilenced_;
        }
        public void IsDropped(bool isDropped)
        {
            isDropped_ = isDropped;
        }
        public bool IsDropped()
        {
            return isDropped_;
        }
        public void IsLocked(bool isLocked)
        {
            isLocked_ = isLocked;
        }
        public bool IsLocked()
        {
            return isLocked_;
        }
    }
}
