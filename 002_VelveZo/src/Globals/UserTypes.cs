/*
 * Defines three user categories: internal, internal administrator, and external.
 */
namespace VelveZo.Globals
{
    public enum UserTypes
    {
        NorleLorInternal,
        NorleLorInternalAdmin,
        ExternaltoNorleLor
    }
}
