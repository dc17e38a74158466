// Stands in for the open modes of the iButton 1-Wire adapter's COM library: how a button is opened
// for a write. The stand-in has only the plain mode that the key code passes.
namespace RMIBtnWrapperLib
{
    public enum OpenMode
    {
        BTN_NO_FUNCTION
    }
}
