/*
 * Serializable profile data: birthday, description, full name, nickname and photo. It is created
 * either empty, through the parameterless constructor marked for Newtonsoft.Json deserialization,
 * or by copying those five values from a PeerProfile.
 */
using System;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Domain.Misc;

namespace IXRIRIX.Domain.Models
{
    [Serializable]
    public class PeerProfileModel
    {
        [Newtonsoft.Json.JsonConstructor]
        public PeerProfileModel()
        {
        }

        public PeerProfileModel(PeerProfile p)
        {
            Birthday = p.Birthday;
            Description = p.Description;
            Photo = p.Photo;
            Fullname = p.Fullname;
            Nickname = p.Nickname;
        }

        /// <summary>
        /// Nullable, so a profile may have no birthday.
        /// </summary>
        public DateTime? Birthday
        {
            get; set;
        }

        public string Description
        {
            get; set;
        }

        public string Fullname
        {
            get; set;
        }

        public string Nickname
        {
            get; set;
        }

        public RawImage Photo
        {
            get; set;
        }
    }
}
