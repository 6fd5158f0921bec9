namespace CrmAddin.CloudContacts.DTO
{
    public class ContactsResponseDto
    {
        public ContactDto[] Data { get; set; }
    }
}
