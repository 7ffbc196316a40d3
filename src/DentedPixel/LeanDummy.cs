/*
 * Declares an empty class in the DentedPixel namespace, with no members or behavior.
 */
namespace DentedPixel
{
    public class LeanDummy
    {

    }
}
