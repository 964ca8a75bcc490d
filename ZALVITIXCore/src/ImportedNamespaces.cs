// Namespaces that files import but that hold no type of their own.
namespace ZALVITIX.Core.Framework { }
