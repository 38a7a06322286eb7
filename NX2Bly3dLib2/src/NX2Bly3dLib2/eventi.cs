/*
 * Declares PostSetting, a callback type taking no arguments and returning nothing.
 */
namespace NX2Bly3dLib2
{
    public delegate void PostSetting();
}
