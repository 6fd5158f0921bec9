using System;

namespace IXRIRIX.Common.Core
{
    // The signed-in user as the providers describe them; GetUserProfileMerged folds several providers' profiles together.
    [Serializable]
    public class UserProfile
    {
        public string UserId { get; set; }
        public string Name { get; set; }
        public string InternalTel { get; set; }
        public string ExternalTel { get; set; }
        public string Email { get; set; }
        public string Department { get; set; }
        public DateTime? PasswordExpiresUtc { get; set; }
        public string VelnoRelPortalFqdn { get; set; }

        // Fills the values this profile lacks from src; values already set win.
        public UserProfile MergeWith(UserProfile src)
        {
            if (src == null) return this;
            UserId = UserId ?? src.UserId;
            Name = Name ?? src.Name;
            InternalTel = InternalTel ?? src.InternalTel;
            ExternalTel = ExternalTel ?? src.ExternalTel;
            Email = Email ?? src.Email;
            Department = Department ?? src.Department;
            PasswordExpiresUtc = PasswordExpiresUtc ?? src.PasswordExpiresUtc;
            VelnoRelPortalFqdn = VelnoRelPortalFqdn ?? src.VelnoRelPortalFqdn;
            return this;
        }

        public override string ToString() => $"{UserId} ({Name}, int: {InternalTel}, ext: {ExternalTel})";
    }
}
