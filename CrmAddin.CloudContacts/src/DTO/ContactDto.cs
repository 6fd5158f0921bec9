namespace CrmAddin.CloudContacts.DTO
{
    public class ContactDto
    {
        public string Id { get; set; }
        public bool IsPublic { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string ContactType { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string Town { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Website { get; set; }
        public string Notes { get; set; }
        public string ImageBase64 { get; set; }
        public string ImageType { get; set; }
        public bool AvatarIsDirty { get; set; }
    }
}
