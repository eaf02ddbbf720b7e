// The namespace CenterSpace.NMath.Core.Nullable, named by a using directive in the Stats
// QR decomposition (QRDecomp.cs). Nothing from it is used there, so it holds no types; it is declared
// in this assembly because an empty namespace is not recorded in a compiled library.
namespace CenterSpace.NMath.Core.Nullable
{
}
