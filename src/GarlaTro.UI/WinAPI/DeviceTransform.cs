/*
 * Stores two matrices given at construction and exposes them read-only as TransformToDevice and
 * TransformFromDevice; the struct does no math and does not check that one matrix inverts the
 * other.
 */
namespace GarlaTro.UI.WinAPI
{
    using System.Windows.Media;

    public struct DeviceTransform
    {
        private readonly Matrix _transformToDevice;
        private readonly Matrix _transformFromDevice;
        public DeviceTransform(Matrix transformToDevice, Matrix transformFromDevice)
        {
            _transformToDevice = transformToDevice;
            _transformFromDevice = transformFromDevice;
        }
        public Matrix TransformToDevice { get { return _transformToDevice; } }
        public Matrix TransformFromDevice { get { return _transformFromDevice; } }
    }
}
