/*
 * Checks the rotation helpers of SensorManager on one rotation of 0.6 about Z. It covers the
 * matrix built from the rotation vector, the orientation angles read back from that matrix, and
 * remapping its axes in place. It also covers the argument combinations that remapping refuses.
 */
using System;
using Brimeto.Hardware;
using Xunit;

namespace Brimeto.Hardware.Tests
{
    public class RotationMathTests
    {
        // Rotation vector (0, 0, 0.6): q0 = 0.8, so the rotation about Z has cos = 0.28 and sin = 0.96.
        private static readonly float[] Expected = { 0.28f, -0.96f, 0f, 0.96f, 0.28f, 0f, 0f, 0f, 1f };

        [Fact]
        public void RotationVectorGivesMatrixOrientationAndRemap()
        {
            float[] r = new float[9];
            SensorManager.GetRotationMatrixFromVector(r, new[] { 0f, 0f, 0.6f });
            for (int i = 0; i < 9; i++)
                Assert.Equal(Expected[i], r[i], 4);

            float[] orientation = SensorManager.GetOrientation(r, new float[3]);
            // Azimuth is expected from matrix elements 1 and 4, atan2(-0.96, 0.28); pitch and roll
            // are 0 for a rotation about Z alone.
            Assert.Equal(Math.Atan2(-0.96, 0.28), orientation[0], 4);
            Assert.Equal(0.0, orientation[1], 4);
            Assert.Equal(0.0, orientation[2], 4);

            // Device X on world Y and device Y on world -X: columns become (-c1, c0, c2), in place.
            Assert.True(SensorManager.RemapCoordinateSystem(r, SensorManager.AXIS_Y, SensorManager.AXIS_MINUS_X, r));
            // With c0 = (0.28, 0.96, 0) and c1 = (-0.96, 0.28, 0), -c1 = (0.96, -0.28, 0) becomes
            // the first column and c0 the second, read here row by row.
            float[] remapped = { 0.96f, 0.28f, 0f, -0.28f, 0.96f, 0f, 0f, 0f, 1f };
            for (int i = 0; i < 9; i++)
                Assert.Equal(remapped[i], r[i], 4);
        }

        [Fact]
        public void RemapRejectsSameAxisAndStrayBits()
        {
            float[] r = new float[9];
            SensorManager.GetRotationMatrixFromVector(r, new[] { 0f, 0f, 0.6f });
            // Both axes on X, an extra bit above the axis codes, and a 16-element output for a
            // 9-element matrix each make remapping return false.
            Assert.False(SensorManager.RemapCoordinateSystem(r, SensorManager.AXIS_X, SensorManager.AXIS_MINUS_X, new float[9]));
            Assert.False(SensorManager.RemapCoordinateSystem(r, SensorManager.AXIS_X | 0x10, SensorManager.AXIS_Y, new float[9]));
            Assert.False(SensorManager.RemapCoordinateSystem(r, SensorManager.AXIS_X, SensorManager.AXIS_Y, new float[16]));
        }
    }
}
