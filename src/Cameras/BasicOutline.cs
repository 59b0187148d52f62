/*
 * Concrete Outline component from cakeslice, adding no members of its own.
 */
using cakeslice;

namespace Cameras
{
    public class BasicOutline : Outline
    {
    }
}
