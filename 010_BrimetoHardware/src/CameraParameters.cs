using Microsoft.Win32;
using System.Runtime.InteropServices;
using System;

namespace Brimeto.Hardware
{
    /// <summary>Camera Parameters read from the system registry.</summary>
    public static class CameraParameters
    {
        /// <summary>
        /// Snapshot taken once when the type initializes. Every nested property class reads from
        /// it, so those values never reflect registry changes made afterwards, unlike Parameters.
        /// Array positions are fixed by the stored layout: lens_distortion and its error hold K1,
        /// K2, K3, C1, C2 at 0 to 4. Intrinsics and their error hold AlphaX, AlphaY, Skew, Xc, Yc
        /// at 0 to 4. cam_to_board and its error hold Qw, Qx, Qy, Qz at 0 to 3. image_resolution
        /// holds columns then rows, and field_of_view holds horizontal then vertical.
        /// </summary>
        static SCameraParameters data;

        /// <summary>
        /// Any nested property touches the static field, which runs this constructor first, so the
        /// snapshot is always loaded before the first nested read.
        /// </summary>
        static CameraParameters()
        {
            data = LoadCameraParameters();
        }

        /// <summary>
        /// Loads camera parameters from a system registry.
        /// </summary>
        /// <returns> A <see cref="SCameraParameters"/> structure.</returns>
        private static SCameraParameters LoadCameraParameters()
        {
            // Returned unchanged when the key or the value is absent, so callers get a default
            // structure rather than an exception.
            SCameraParameters parameters = new SCameraParameters();
            // Same key as the sensor parameters; only the value name differs.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"System\Receiver\Cal");
            if (key != null)
            {
                // The buffer is sized to the marshaled structure, not to the stored value, so
                // PtrToStructure always has a full structure's worth of bytes to read.
                byte[] structBytes = new byte[Marshal.SizeOf(data)];
                // Expected as a binary value; any other value type makes this cast throw.
                byte[] registryBytes = (byte[])key.GetValue("Cam");
                if (registryBytes != null)
                {
                    // A shorter stored value leaves the tail of the buffer zero. The stored value
                    // must not be longer than the buffer.
                    Array.Copy(registryBytes, structBytes, registryBytes.Length);

                    // Pinning keeps the garbage collector from moving the buffer while its address
                    // is in use. The handle is released right after the copy.
                    GCHandle pinnedBytes = GCHandle.Alloc(structBytes, GCHandleType.Pinned);
                    // PtrToStructure copies the bytes into a new managed value, so nothing refers
                    // to the buffer once the handle is freed.
                    parameters = (SCameraParameters)Marshal.PtrToStructure(pinnedBytes.AddrOfPinnedObject(), typeof(SCameraParameters));
                    pinnedBytes.Free();
                }
                // Closed whether or not the value was found.
                key.Close();
            }
            return parameters;
        }

        /// <summary>accesses the camera parameters structure.</summary>
        /// <value>accesses the camera parameters structure.</value>
        public static SCameraParameters Parameters
        {
            // Each read opens the key and decodes the value again. Keep the returned structure
            // when reading several fields together, or use the nested classes, which read the
            // startup snapshot.
            get
            {
                return LoadCameraParameters();
            }
        }

        /// <summary>Lens Distortion Properties.</summary>
        public static class LensDistortion
        {
            /// <summary>First order radian distortion coefficient.</summary>
            /// <value>First order radian distortion coefficient.</value>
            public static float K1 { get { return data.lens_distortion[0]; } }
            /// <summary>Second order radian distortion coefficient.</summary>
            /// <value>Second order radian distortion coefficient.</value>
            public static float K2 { get { return data.lens_distortion[1]; } }
            /// <summary>Third order radian distortion coefficient.</summary>
            /// <value>Third order radian distortion coefficient.</value>
            public static float K3 { get { return data.lens_distortion[2]; } }
            /// <summary>First order tangential distortion coefficient.</summary>
            /// <value>First order tangential distortion coefficient.</value>
            public static float C1 { get { return data.lens_distortion[3]; } }
            /// <summary>Second order tangential distortion coefficient.</summary>
            /// <value>Second order tangential distortion coefficient.</value>
            public static float C2 { get { return data.lens_distortion[4]; } }
        }

        /// <summary>Lens Distortion Uncertainy Properties</summary>
        public static class LensDistortionUncertainty
        {
            /// <summary>Uncertainty in first order radian distortion coefficient.</summary>
            /// <value>Uncertainty in first order radian distortion coefficient.</value>
            public static float K1 { get { return data.lens_distortion_err[0]; } }
            /// <summary>Uncertainty in second order radian distortion coefficient.</summary>
            /// <value>Uncertainty in second order radian distortion coefficient.</value>
            public static float K2 { get { return data.lens_distortion_err[1]; } }
            /// <summary>Uncertainty in third order radian distortion coefficient.</summary>
            /// <value>Uncertainty in third order radian distortion coefficient.</value>
            public static float K3 { get { return data.lens_distortion_err[2]; } }
            /// <summary>Uncertainty in first order tangential distortion coefficient.</summary>
            /// <value>Uncertainty in first order tangential distortion coefficient.</value>
            public static float C1 { get { return data.lens_distortion_err[3]; } }
            /// <summary>Uncertainty in second order tangential distortion coefficient.</summary>
            /// <value>Uncertainty in second order tangential distortion coefficient.</value>
            public static float C2 { get { return data.lens_distortion_err[4]; } }
        }

        /// <summary>Camera Intrinsics</summary>
        public static class Intrinsics
        {
            /// <summary>x axis intrinsics component.</summary>
            /// <value>x axis intrinsics component.</value>
            public static float AlphaX { get { return data.intrinsics[0]; } }
            /// <summary>y axis intrinsics component.</summary>
            /// <value>y axis intrinsics component.</value>
            public static float AlphaY { get { return data.intrinsics[1]; } }
            /// <summary>intrinsics skew component.</summary>
            /// <value>intrinsics skew component.</value>
            public static float Skew { get { return data.intrinsics[2]; } }
            /// <summary>x axis component of intrinsics principle point.</summary>
            /// <value>x axis component of intrinsics principle point.</value>
            public static float Xc { get { return data.intrinsics[3]; } }
            /// <summary>y axis component of intrinsics principle point.</summary>
            /// <value>y axis component of intrinsics principle point.</value>
            public static float Yc { get { return data.intrinsics[4]; } }
        }

        /// <summary>Camera Intrinsics Uncertainty Properties.</summary>
        public static class IntrinsicsUncertainty
        {
            /// <summary>Uncertainty in x axis intrinsics component.</summary>
            /// <value>Uncertainty in x axis intrinsics component.</value>
            public static float AlphaX { get { return data.intrinsics_err[0]; } }
            /// <summary>Uncertainty in y axis intrinsics component.</summary>
            /// <value>Uncertainty in y axis intrinsics component.</value>
            public static float AlphaY { get { return data.intrinsics_err[1]; } }
            /// <summary>Uncertainty in intrinsics skew component.</summary>
            /// <value>Uncertainty in intrinsics skew component.</value>
            public static float Skew { get { return data.intrinsics_err[2]; } }
            /// <summary>Uncertainty in x axis component of intrinsics principle point.</summary>
            /// <value>Uncertainty in x axis component of intrinsics principle point.</value>
            public static float Xc { get { return data.intrinsics_err[3]; } }
            /// <summary>Uncertainty in y axis component of intrinsics principle point.</summary>
            /// <value>Uncertainty in y axis component of intrinsics principle point.</value>
            public static float Yc { get { return data.intrinsics_err[4]; } }
        }

        /// <summary>Camera to board alignment Properties.</summary>
        public static class CameraToBoardAlignment
        {
            /// <summary>Camera to board alignment quarternion w component.</summary>
            /// <value>Camera to board alignment quarternion w component.</value>
            public static float Qw { get { return data.cam_to_board[0]; } }
            /// <summary>Camera to board alignment quarternion x component.</summary>
            /// <value>Camera to board alignment quarternion x component.</value>
            public static float Qx { get { return data.cam_to_board[1]; } }
            /// <summary>Camera to board alignment quarternion y component.</summary>
            /// <value>Camera to board alignment quarternion y component.</value>
            public static float Qy { get { return data.cam_to_board[2]; } }
            /// <summary>Camera to board alignment quarternion z component.</summary>
            /// <value>Camera to board alignment quarternion z component.</value>
            public static float Qz { get { return data.cam_to_board[3]; } }
        }

        /// <summary>Camera to board alignment Uncertainty Properties.</summary>
        public static class CameraToBoardAlignmentUncertainty
        {
            /// <summary>Uncertainty in camera to board alignment quarternion w component.</summary>
            /// <value>Uncertainty in camera to board alignment quarternion w component.</value>
            public static float Qw { get { return data.cam_to_board_err[0]; } }
            /// <summary>Uncertainty in camera to board alignment quarternion x component.</summary>
            /// <value>Uncertainty in camera to board alignment quarternion x component.</value>
            public static float Qx { get { return data.cam_to_board_err[1]; } }
            /// <summary>Uncertainty in camera to board alignment quarternion y component.</summary>
            /// <value>Uncertainty in camera to board alignment quarternion y component.</value>
            public static float Qy { get { return data.cam_to_board_err[2]; } }
            /// <summary>Uncertainty in camera to board alignment quarternion z component.</summary>
            /// <value>Uncertainty in camera to board alignment quarternion z component.</value>
            public static float Qz { get { return data.cam_to_board_err[3]; } }
        }

        /// <summary>Image Resolution Properties.</summary>
        public static class ImageResolution
        {
            /// <summary>Columns of the camera image frustum.</summary>
            /// <value>Columns of the camera image frustum.</value>
            public static Int16 Columns { get { return data.image_resolution[0]; } }
            /// <summary>Rows of the camera image frustum.</summary>
            /// <value>Rows of the camera image frustum.</value>
            public static Int16 Rows { get { return data.image_resolution[1]; } }
        }

        /// <summary>Camera field of view Properties.</summary>
        public static class FieldOfView
        {
            /// <summary>Horizontal Field Of View of the camera.</summary>
            /// <value>Horizontal Field Of View of the camera.</value>
            public static float Horizontal { get { return data.field_of_view[0]; } }
             /// <summary>Vertical Field Of View of the camera.</summary>
            /// <value>Vertical Field Of View of the camera.</value>
            public static float Vertical { get { return data.field_of_view[1]; } }
        }

        /// <summary>Uncertainty in Camera field of view Properties.</summary>
        public static class FieldOfViewUncertainty
        {
            /// <summary>Uncertainty in Horizontal Field Of View of the camera.</summary>
            /// <value>Uncertainty in Horizontal Field Of View of the camera.</value>
            public static float Horizontal { get { return data.field_of_view_err[0]; } }
            /// <summary>Uncertainty in Vertical Field Of View of the camera.</summary>
            /// <value>Uncertainty in Vertical Field Of View of the camera.</value>
            public static float Vertical { get { return data.field_of_view_err[1]; } }
        }
    }
}
