// Namespaces that files of the main version import and use nothing from.
namespace Calculator { }
namespace TalrinixSDK.AdsPlatform { }
