namespace Device.NewSip.Client
{
    // A party of a SIP header: "Name" <sip:user@host>;params.
    public class SipContact
    {
        public string Name { get; private set; }
        public string Address { get; private set; }

        public static SipContact Parse(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            var lt = value.IndexOf('<');
            var gt = value.IndexOf('>');
            if (lt < 0 || gt < lt)
            {
                return new SipContact { Address = value.Split(';')[0].Trim() };
            }
            var name = value.Substring(0, lt).Trim().Trim('"');
            return new SipContact { Name = name.Length > 0 ? name : null, Address = value.Substring(lt + 1, gt - lt - 1) };
        }
    }
}
