// Stand-in for UCClient's IBranding: the host's branding as an old add-in reads it.
using System.Drawing;

namespace UCClient.Interfaces
{
    public interface IBranding
    {
        string Id { get; set; }
        bool Disabled { get; set; }
        dbResult Initialize(dbPacket config);
        dbResult Load();
        dbResult Unload();
        dbResult Configure(dbPacket config);
        object GetProperty(string property);
        void SetProperty(string property, object value);
        Image GetPicture(string picture);
        Image GetPicture(string picture, string state);
        Color GetColor(string name, Color defaultColor);
        Image GetImage(string name, Image defaultImage);
        int GetInteger(string name, int defaultValue);
        string GetText(string name, string defaultText);
    }
}
