// Stands in for the base interface of the iButton 1-Wire adapter's COM library: the calls on the
// button that the adapter has selected (see MultiBtnWrapper).
namespace RMIBtnWrapperLib
{
    public interface IBtnWrapperBase
    {
        void CloseButton();

        string GetROMSerialNumString();

        byte[] GetROMSerialNum();

        bool OpenNonMotoBtn(short familyCode);
    }
}
