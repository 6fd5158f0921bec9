namespace IXRIRIX.Common.LocaleFormats { }
namespace IXRIRIX.Common.AudioPipeLine { }
namespace IXRIRIX.Common.Pbx { }
namespace IXRIRIX.Common.OAuth.Jwt { }
namespace IXRIRIX.Common.AddressBook { }
