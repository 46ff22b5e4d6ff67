/*
 * Provides a small float vector type and quadratic and cubic Bézier curves built on it, for
 * plotting smooth paths between points. Vector3 supplies component-wise operators, which the
 * curves' Interp methods combine with Bernstein weights. QuadBez also gives its derivative.
 * System.Drawing points become vectors with Z set to 0, and the cubic curve can derive its own
 * control points from the two endpoints alone.
 */
using System;
using System.Drawing;


namespace RenveFen.Client.Helpers
{
    public class SplinePlotters
    {

        public SplinePlotters() { }

        //Vector 3
        public class Vector3
        {
            public float X;
            public float Y;
            public float Z;


            public Vector3()
            {

            }

            public Vector3(float x, float y, float z)
            {
                X = x;
                Y = y;
                Z = z;
            }

            public Vector3(Point p)
            {
                X = p.X;
                Y = p.Y;
                Z = 0;
            }

            /// <summary>
            /// Multiplies component by component, not a dot or cross product.
            /// </summary>
            public static Vector3 operator *(Vector3 p1, Vector3 p2)
            {
                float x = p1.X * p2.X;
                float y = p1.Y * p2.Y;
                float z = p1.Z * p2.Z;

                return new Vector3(x, y, z);
            }

            public static Vector3 operator +(Vector3 p1, Vector3 p2)
            {
                float x = p1.X + p2.X;
                float y = p1.Y + p2.Y;
                float z = p1.Z + p2.Z;

                return new Vector3(x, y, z);
            }

            public static Vector3 operator -(Vector3 p1, Vector3 p2)
            {
                float x = p1.X - p2.X;
                float y = p1.Y - p2.Y;
                float z = p1.Z - p2.Z;

                return new Vector3(x, y, z);
            }

            public static Vector3 operator *(float value, Vector3 p1)
            {
                float x = p1.X * value;
                float y = p1.Y * value;
                float z = p1.Z * value;

                return new Vector3(x, y, z);
            }

            public static Vector3 operator *(Vector3 p1, float value)
            {
                float x = p1.X * value;
                float y = p1.Y * value;
                float z = p1.Z * value;

                return new Vector3(x, y, z);
            }

            /// <summary>
            /// Subtracts each component from the scalar, so 1 - (0.2, 0.5, 0) gives (0.8, 0.5, 1).
            /// </summary>
            public static Vector3 operator -(float value, Vector3 p1)
            {
                float x = value - p1.X;
                float y = value - p1.Y;
                float z = value - p1.Z;

                return new Vector3(x, y, z);
            }

        }

        public class QuadBez
        {

            public SplinePlotters.Vector3 st;
            public SplinePlotters.Vector3 en;
            public SplinePlotters.Vector3 ctrl;

            public QuadBez(SplinePlotters.Vector3 st, SplinePlotters.Vector3 en, SplinePlotters.Vector3 ctrl)
            {
                this.st = st;
                this.en = en;
                this.ctrl = ctrl;
            }

            /// <summary>
            /// Evaluates (1-t)^2·st + 2(1-t)t·ctrl + t^2·en. t=0 gives st, t=1 gives en, and t=0.5
            /// weights the three points 0.25, 0.5 and 0.25. t is not clamped, so values outside
            /// 0..1 extrapolate.
            /// </summary>
            public SplinePlotters.Vector3 Interp(float t)
            {
                float u = 1 - t;

                // The scalar factors multiply first, left to right, so only the
                // float-times-Vector3 overload touches the points.
                return u * u * st + 2 * u * t * ctrl + t * t * en;
            }


            /// <summary>
            /// Derivative of Interp: 2(st - 2ctrl + en)t + 2(ctrl - st). At t=0 it is 2(ctrl - st),
            /// and at t=1 it is 2(en - ctrl).
            /// </summary>
            public SplinePlotters.Vector3 Velocity(float t)
            {

                return (2f * st - 4f * ctrl + 2f * en) * t + 2f * ctrl - 2f * st;
            }

        } // QuadBez


        [Serializable()]
        public class CubicBez
        {
            public SplinePlotters.Vector3 st;
            public SplinePlotters.Vector3 en;
            public SplinePlotters.Vector3 ctrl1;
            public SplinePlotters.Vector3 ctrl2;


            public CubicBez(SplinePlotters.Vector3 st, SplinePlotters.Vector3 en, SplinePlotters.Vector3 ctrl1, SplinePlotters.Vector3 ctrl2)
            {
                this.st = st;
                this.en = en;
                this.ctrl1 = ctrl1;
                this.ctrl2 = ctrl2;
            }

            public CubicBez(SplinePlotters.Vector3 st, SplinePlotters.Vector3 en)
            {
                this.st = st;
                this.en = en;

                // Control points sit at the corners of the bounding box, with Z set to 0. For st
                // (0,0) and en (10,5), ctrl1 is (10,0) and ctrl2 is (0,5), and Interp(0.5) then
                // gives (5, 2.5).
                ctrl1 = new Vector3(en.X, st.Y, 0);
                ctrl2 = new Vector3(st.X, en.Y, 0);
            }

            public SplinePlotters.Vector3 Interp(float t)
            {
                float u = 1 - t;

                // The cubic Bernstein weights u^3, 3u^2t, 3ut^2 and t^3 sum to 1. At t=0.5 they
                // are 0.125, 0.375, 0.375 and 0.125.
                return u * u * u * st + 3 * u * u * t * ctrl1 + 3 * u * t * t * ctrl2 + t * t * t * en;
            }
        }
    }

}
