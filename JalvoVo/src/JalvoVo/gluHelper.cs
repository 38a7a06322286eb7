/*
 * Reimplements GLU-style helpers on OpenTK immediate-mode GL: projection and pick matrices,
 * window/object coordinate conversion, and solid shapes built from quad strips. The sphere and
 * half sphere are compiled once, at unit radius, into display lists whose ids sit in static
 * fields; later calls replay them under a scale, so the first call's Precision fixes the mesh. The
 * cylinder, torus and sphere-replay paths catch exceptions, close the Begin, matrix or name they
 * left open, and report through CheckError, which logs GL's error flag with the caller's location.
 * The shared showerrormessage flag is cleared on the first error and never set again here.
 */
namespace JalvoVo
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using OpenTK;
    using OpenTK.Graphics.OpenGL;

    public static class gluHelper
    {
        /// <summary>
        /// Display list id of the unit sphere, 0 while none exists; DrawSphere creates it on demand
        /// and resets it to 0 after a failed replay so the next call compiles a fresh list.
        /// </summary>
        public static int spherelistaddr = 0;
        /// <summary>
        /// Same role for DrawHalfSphere's unit half sphere; the two lists are independent of each
        /// other.
        /// </summary>
        public static int halfspherelistaddr = 0;
        /// <summary>
        /// Gates the machine-specific report and title change; every error path clears it, so
        /// unless other code sets it back, that extra report happens at most once per process.
        /// </summary>
        public static bool showerrormessage = true;

        /// <summary>
        /// Reads GL.GetError once and returns true if it is anything but NoError, so one call
        /// reports one error flag; on error it logs the error name with the file and line of the
        /// calling method, then every line in OpenGLForm.ErrorString.
        /// </summary>
        public static bool CheckError(OpenGLForm F1)
        {
            ErrorCode error = GL.GetError();
            if (error.ToString() != "NoError")
            {
                int num;
                // Frame 1 is the caller of CheckError, so the location logged is where the check
                // was made; file and line are only available with debug symbols, otherwise they
                // come back as null and 0.
                StackFrame frame = new StackFrame(1, true);
                string fileName = frame.GetFileName();
                num = frame.GetFileLineNumber();
                MELNOTOR.Macro.g_f_f(string.Format("{0} at {1} line {2}", error.ToString(), fileName, num));
                if (showerrormessage)
                {
                    // Only on these two machines, and only before the first error, is the error
                    // logged a second time and the window title prefixed with an exclamation mark.
                    if ((Environment.MachineName == "WORKSTATION-A") || (Environment.MachineName == "WORKSTATION-B"))
                    {
                        MELNOTOR.Macro.g_f_f(error);
                        F1.Text = " ! " + F1.GuideLineVersion;
                    }
                }
                // Cleared whether or not the block above ran, so later errors on any machine skip
                // it.
                showerrormessage = false;
                MELNOTOR.Macro.g_f_f("\r\n  ");
                for (num = 0; num < OpenGLForm.ErrorString.Count; num++)
                {
                    MELNOTOR.Macro.g_f_f(OpenGLForm.ErrorString[num] + "\r\n");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Draws a cylinder or cone along +z from z = 0 to height as one quad strip per stack, with
        /// the radius moving linearly from baseRadius to topRadius; for base 2, top 1, height 4 and
        /// 2 stacks the strips span radii 2 to 1.5 over z 0 to 2, then 1.5 to 1 over z 2 to 4.
        /// zNormal tilts the normals by the taper, 0.25 in that example, and is not rescaled
        /// together with x and y.
        /// </summary>
        public static void DrawCylinder(OpenGLForm F1, double baseRadius, double topRadius, double height, int slices, int stacks)
        {
            // True whenever no Begin is open; the catch uses it to call GL.End first, since GL
            // rejects most calls, GetError included, between Begin and End.
            bool is_end = true;

            try
            {
                double sliceStep = 2 * Math.PI / slices;
                // With stacks 0 the loop below never runs and nothing is drawn; these double
                // divisions give infinity or NaN rather than throwing.
                double deltaRadius = (topRadius - baseRadius) / stacks;
                double deltaH = height / stacks;
                double zBase = 0.0;
                double zNormal;
                double radiusBase = baseRadius;
                int slice, stack;
                double normalStep = 1.0 / slices;
                double sNormal = 1.0 / stacks;
                double sNormalBase = 0;

                zBase = 0;
                zNormal = (baseRadius - topRadius) / height;
                for (stack = 0; stack < stacks; stack++)
                {
                    double sNormalSlice = 0;

                    GL.Begin(BeginMode.QuadStrip);
                    is_end = false;
                    // slices + 1 vertex pairs per strip: the extra pair returns to angle 0 so the
                    // strip closes on itself.
                    for (slice = 0; slice <= slices; slice++)
                    {
                        double x, y;

                        // Uses exactly angle 0 instead of slices * sliceStep, so the seam vertices
                        // match the first pair exactly rather than through the rounded sine and
                        // cosine of 2π.
                        if (slice == slices)
                        {
                            x = Math.Sin(0);
                            y = Math.Cos(0);
                        }
                        else
                        {
                            x = Math.Sin(slice * sliceStep);
                            y = Math.Cos(slice * sliceStep);
                        }
                        GL.Normal3(x, y, zNormal);
                        // Each pair is bottom ring then top ring of the stack, the order QuadStrip
                        // needs to form quads between the two rings.
                        GL.Vertex3(x * radiusBase, y * radiusBase, zBase);
                        GL.Vertex3(x * (radiusBase + deltaRadius), y * (radiusBase + deltaRadius), zBase + deltaH);
                        sNormalSlice += normalStep;
                    }
                    is_end = true;
                    GL.End();
                    // The next stack starts where this one ended, so neighbouring stacks share an
                    // edge ring.
                    radiusBase += deltaRadius;
                    sNormalBase += sNormal;
                    zBase += deltaH;
                }
            }
            catch (Exception err)
            {
                if (is_end == false)
                {
                    GL.End();
                }

                CheckError(F1);
                if (showerrormessage)
                {
                    if ((Environment.MachineName == "WORKSTATION-A") || (Environment.MachineName == "WORKSTATION-B"))
                    {
                        MELNOTOR.Macro.g_f_f(baseRadius.ToString() + "   topRadius   " + topRadius + "   height   " + height + "   slices   " + slices + "   slices   " + stacks);
                        MELNOTOR.Macro.g_f_f(err);
                        F1.Text = " ! " + F1.GuideLineVersion;
                    }
                }
                MELNOTOR.Macro.g_f_f("\r\n  ");
                for (int idx = 0; idx < OpenGLForm.ErrorString.Count; idx++)
                {
                    MELNOTOR.Macro.g_f_f(OpenGLForm.ErrorString[idx] + "\r\n");
                }
                showerrormessage = false;
            }
        }

        /// <summary>
        /// Multiplies the current matrix by a scale and translation that maps the width × height
        /// window region centred at (x, y) onto the whole clip volume, so only geometry under that
        /// region survives; it neither selects a matrix mode nor loads identity. With viewport
        /// 0,0,800,600, x 400, y 300 and a 10 × 10 region, sx = 80, sy = 60 and tx = ty = 0.
        /// </summary>
        public static void PickMatrix(double x, double y, double width, double height, int[] viewport)
        {
            double[] m = new double[16];
            double sx = viewport[2] / (double)width;
            double sy = viewport[3] / (double)height;
            double tx = (viewport[2] + 2.0 * (viewport[0] - x)) / (double)width;
            double ty = (viewport[3] + 2.0 * ((viewport[1]) - y)) / (double)height;
            // m is filled in GL's column-major order, so m[12] and m[13] form the translation
            // column.
            m[0] = sx; m[4] = 0; m[8] = 0.0; m[12] = tx;
            m[1] = 0.0; m[5] = sy; m[9] = 0.0; m[13] = ty;
            m[2] = 0.0; m[6] = 0.0; m[10] = 1.0; m[14] = 0.0;
            m[3] = 0.0; m[7] = 0.0; m[11] = 0.0; m[15] = 1.0;
            GL.MultMatrix(m);
        }

        /// <summary>
        /// Builds a symmetric frustum from a vertical field of view in degrees: fovy * π / 360 is
        /// half the angle in radians. fovy 90, aspect 2 and zNear 1 give top 1, bottom -1, left -2,
        /// right 2. GL.Frustum multiplies the current matrix; nothing here resets it.
        /// </summary>
        public static void Perspective(double fovy, double aspect, double zNear, double zFar)
        {
            double left;
            double right;

            double top = zNear * Math.Tan(fovy * Math.PI / 360.0);
            double bottom = -top;
            left = bottom * aspect;
            right = top * aspect;

            GL.Frustum(left, right, bottom, top, zNear, zFar);
        }

        /// <summary>
        /// Maps an object-space point to window coordinates: model then projection transform,
        /// divide by w, then scale the -1..1 range into the viewport and depth into 0..1. Returns
        /// false, leaving winx, winy and winz unchanged, when w comes out 0.
        /// </summary>
        public static bool Project(double objx, double objy, double objz, double[] model, double[] proj, int[] viewport, ref double winx, ref double winy, ref double winz)
        {
            Vector4d _in, _out;

            _in.X = objx;
            _in.Y = objy;
            _in.Z = objz;
            _in.W = 1.0;

            // The 16 values are taken in the order GL stores them and passed straight into the
            // Matrix4d constructor.
            Matrix4d Model = new Matrix4d(model[0], model[1], model[2], model[3],
                                          model[4], model[5], model[6], model[7],
                                          model[8], model[9], model[10], model[11],
                                          model[12], model[13], model[14], model[15]);

            Matrix4d Proj = new Matrix4d(proj[0], proj[1], proj[2], proj[3],
                              proj[4], proj[5], proj[6], proj[7],
                              proj[8], proj[9], proj[10], proj[11],
                              proj[12], proj[13], proj[14], proj[15]);


            Vector4d.Transform(ref _in, ref Model, out _out);
            // _in is reused to hold the clip-space result.
            Vector4d.Transform(ref _out, ref Proj, out _in);

            if (_in.W == 0) return false;

            _in.X /= _in.W;
            _in.Y /= _in.W;
            _in.Z /= _in.W;

            // An NDC x of 0 with viewport 0,0,800,600 gives winx 400, the centre; -1 and 1 give
            // the left and right edges.
            winx = viewport[0] + (1.0 + _in.X) * viewport[2] / 2;
            winy = viewport[1] + (1.0 + _in.Y) * viewport[3] / 2;
            winz = (1.0 + _in.Z) / 2;
            return true;
        }

        /// <summary>
        /// Reverses Project: window coordinates go back to the -1..1 range, then through the
        /// inverse of the combined model-projection matrix, then are divided by w. winz 0 maps to
        /// the near plane and 1 to the far plane. Returns false when w is 0; whatever Invert does
        /// with a singular matrix is not caught here.
        /// </summary>
        public static bool UnProject(double winx, double winy, double winz, double[] model, double[] proj, int[] viewport, ref double objx, ref double objy, ref double objz)
        {
            Matrix4d temp;
            Vector4d _in, _out;

            _in.X = (winx - (double)viewport[0]) * 2 / viewport[2] - 1.0;
            _in.Y = (winy - (double)viewport[1]) * 2 / viewport[3] - 1.0;
            _in.Z = 2.0 * winz - 1.0;
            _in.W = 1.0;

            Matrix4d Model = new Matrix4d(model[0], model[1], model[2], model[3],
                                          model[4], model[5], model[6], model[7],
                                          model[8], model[9], model[10], model[11],
                                          model[12], model[13], model[14], model[15]);

            Matrix4d Proj = new Matrix4d(proj[0], proj[1], proj[2], proj[3],
                                          proj[4], proj[5], proj[6], proj[7],
                                          proj[8], proj[9], proj[10], proj[11],
                                          proj[12], proj[13], proj[14], proj[15]);

            Matrix4d inverso;
            // Mult(Model, Proj) is the same model-then-projection order that Project applies step
            // by step, so its inverse undoes both at once.
            temp = Matrix4d.Mult(Model, Proj);
            inverso = Matrix4d.Invert(temp);
            Vector4d.Transform(ref _in, ref inverso, out _out);

            if (_out.W == 0) return false;

            objx = _out.X / _out.W;
            objy = _out.Y / _out.W;
            objz = _out.Z / _out.W;

            return true;
        }



        /// <summary>
        /// Draws a solid sphere of the given radius centred at the origin from a cached unit-sphere
        /// display list scaled by Radius. A negative radius is mirrored and zero draws nothing.
        /// Precision, raised to at least 8, is used only when the list is compiled, so later calls
        /// with another Precision still show the first mesh.
        /// </summary>
        public static void DrawSphere(OpenGLForm F1, double Radius, uint Precision)
        {
            double HalfPI;
            double OneThroughPrecision;
            double theta1;
            double theta2;
            double ThetaFactor;

            if (Radius < 0)
            {
                Radius = -Radius;
            }
            if (Radius == 0.0)
            {
                return;
            }

            // check to see if we already defined auxSolidSphere(Radius)
            if ((spherelistaddr != 0) && GL.IsList(spherelistaddr))
            {
                // False until CallList returns, so the catch pops the matrix pushed below only if
                // PopMatrix has not run.
                bool end_ok_0 = false;
                try
                {
                    GL.PushMatrix();  // save the current model view matrix
                    // The list holds a radius-1 sphere, so this scale sets the size; the push and
                    // pop keep the scale from leaking into later drawing.
                    GL.Scale(Radius, Radius, Radius);
                    GL.CallList(spherelistaddr);
                    end_ok_0 = true;
                    GL.PopMatrix();//ripristina la vista precedente
                }
                catch (Exception err)
                {
                    if (end_ok_0 == false)
                    {
                        GL.PopMatrix();
                    }
                    CheckError(F1);
                    MELNOTOR.Macro.g_f_f(Radius.ToString() + "   Precision   " + Precision);
                    MELNOTOR.Macro.g_f_f(err);
                    // Forget the list id so the next call compiles a new list instead of replaying
                    // this one.
                    spherelistaddr = 0;
                    if (showerrormessage)
                    {
                        if ((Environment.MachineName == "WORKSTATION-A") || (Environment.MachineName == "WORKSTATION-B"))
                        {
                            MELNOTOR.Macro.g_f_f(err);
                            F1.Text = " ! " + F1.GuideLineVersion;
                        }
                    }
                    showerrormessage = false;
                    MELNOTOR.Macro.g_f_f("\r\n  ");
                    for (int idx = 0; idx < OpenGLForm.ErrorString.Count; idx++)
                    {
                        MELNOTOR.Macro.g_f_f(OpenGLForm.ErrorString[idx] + "\r\n");
                    }
                }
            }
            else
            {
                // GenLists returns 0 when no id is available; then nothing is drawn and the field
                // stays 0, so the next call tries again.
                spherelistaddr = GL.GenLists(1);   // convert Draw call list to sphere Draw call list
                if (spherelistaddr == 0)
                {
                    return;
                }                 // Out of Draw lists?
                // In Compile mode the commands below are only recorded, not drawn, which is why
                // the method recurses after EndList.
                GL.NewList(spherelistaddr, ListMode.Compile);

                if (Precision < 8) { Precision = 8; }

                HalfPI = Math.PI / 2.0;
                OneThroughPrecision = 1.0 / (Precision);
                ThetaFactor = 2.0 * Math.PI * OneThroughPrecision;

                // Precision / 2 latitude bands (rounded up, the last one stopping at the pole), each
                // 2π / Precision high, cover -π/2 to π/2; for 8
                // that is 4 bands of 45°.
                for (int i = 0; i < ((Precision + 1) / 2); ++i)
                {
                    // For Precision 9 the bands start at -90°, -50°, -10°, 30° and 70°; the fifth
                    // would end at 110°, so Math.Min stops it at 90°.
                    theta1 = i * ThetaFactor - HalfPI;
                    theta2 = Math.Min((i + 1) * ThetaFactor - HalfPI, HalfPI);

                    GL.Begin(BeginMode.QuadStrip);
                    // Precision + 1 vertex pairs per band; j = Precision lands on 2π and closes
                    // the ring.
                    for (uint j = 0; j <= Precision; ++j)
                    {
                        double theta3;
                        Vector3d n;
                        Vector3d p;
                        {
                            theta3 = j * ThetaFactor;
                            n.X = Math.Cos(theta2) * Math.Cos(theta3);
                            n.Y = Math.Sin(theta2);
                            n.Z = Math.Cos(theta2) * Math.Sin(theta3);
                            p.X = 1.0 * n.X;
                            p.Y = 1.0 * n.Y;
                            p.Z = 1.0 * n.Z;

                            // Normals are the negated positions, pointing toward the centre; each
                            // pair is the upper latitude then the lower one.
                            GL.Normal3(-n.X, -n.Y, -n.Z);
                            GL.Vertex3(p.X, p.Y, p.Z);

                            n.X = Math.Cos(theta1) * Math.Cos(theta3);
                            n.Y = Math.Sin(theta1);
                            n.Z = Math.Cos(theta1) * Math.Sin(theta3);
                            p.X = 1.0 * n.X;
                            p.Y = 1.0 * n.Y;
                            p.Z = 1.0 * n.Z;

                            GL.Normal3(-n.X, -n.Y, -n.Z);
                            GL.Vertex3(p.X, p.Y, p.Z);
                        }
                    }
                    GL.End();
                }

                // After EndList the id names an existing list, so the recursive call below takes
                // the replay branch and draws it.
                GL.EndList();
                // now that we have the Draw call list created and populated we
                // call the function recursively to create the sphere
                DrawSphere(F1, Radius, Precision);
            }
        }// CreateSphere 




        /// <summary>
        /// Same scheme as DrawSphere with its own cached list, but each band covers only j from
        /// Precision / 2 to Precision, θ3 from π to 2π where sin θ3 ≤ 0, so for even precisions the
        /// mesh is the half with z ≤ 0. Integer division widens odd precisions: for 9, j runs 4 to
        /// 9, starting at 160°.
        /// </summary>
        public static void DrawHalfSphere(OpenGLForm F1, double Radius, uint Precision)
        {
            double HalfPI;
            double OneThroughPrecision;
            double theta1;
            double theta2;
            double ThetaFactor;

            if (Radius < 0)
            {
                Radius = -Radius;
            }
            if (Radius == 0.0)
            {
                return;
            }

            // check to see if we already defined auxSolidSphere(Radius)
            if ((halfspherelistaddr != 0) && GL.IsList(halfspherelistaddr))
            {
                bool end_ok_0 = false;
                try
                {
                    GL.PushMatrix();  // save the current model view matrix
                    // Same unit-radius scaling and push/pop guard as in the full sphere.
                    GL.Scale(Radius, Radius, Radius);
                    GL.CallList(halfspherelistaddr);
                    end_ok_0 = true;
                    GL.PopMatrix();//ripristina la vista precedente
                }
                catch (Exception err)
                {
                    if (end_ok_0 == false)
                    {
                        GL.PopMatrix();
                    }
                    CheckError(F1);
                    MELNOTOR.Macro.g_f_f(Radius.ToString() + "   Precision   " + Precision);
                    MELNOTOR.Macro.g_f_f(err);
                    // Dropped for the same reason as in DrawSphere, so the next call recompiles
                    // the half sphere.
                    halfspherelistaddr = 0;

                    if (showerrormessage)
                    {
                        if ((Environment.MachineName == "WORKSTATION-A") || (Environment.MachineName == "WORKSTATION-B"))
                        {
                            MELNOTOR.Macro.g_f_f(err);
                            F1.Text = " ! " + F1.GuideLineVersion;
                        }
                    }
                    showerrormessage = false;
                    MELNOTOR.Macro.g_f_f("\r\n  ");
                    for (int idx = 0; idx < OpenGLForm.ErrorString.Count; idx++)
                    {
                        MELNOTOR.Macro.g_f_f(OpenGLForm.ErrorString[idx] + "\r\n");
                    }
                }
            }
            else
            {
                // A 0 id means nothing is drawn and the next call tries again.
                halfspherelistaddr = GL.GenLists(1);   // convert Draw call list to sphere Draw call list
                if (halfspherelistaddr == 0)
                {
                    return;
                }                 // Out of Draw lists?
                GL.NewList(halfspherelistaddr, ListMode.Compile);

                if (Precision < 8) { Precision = 8; }

                HalfPI = Math.PI / 2.0;
                OneThroughPrecision = 1.0 / (Precision);
                ThetaFactor = 2.0 * Math.PI * OneThroughPrecision;

                // Bands are split exactly as in DrawSphere, with the last one clamped at the pole.
                for (int i = 0; i < ((Precision + 1) / 2); ++i)
                {
                    theta1 = i * ThetaFactor - HalfPI;
                    theta2 = Math.Min((i + 1) * ThetaFactor - HalfPI, HalfPI);

                    GL.Begin(BeginMode.QuadStrip);
                    for (uint j = Precision / 2; j <= Precision; ++j)
                    {
                        double theta3;
                        Vector3d n;
                        Vector3d p;
                        {
                            theta3 = j * ThetaFactor;
                            n.X = Math.Cos(theta2) * Math.Cos(theta3);
                            n.Y = Math.Sin(theta2);
                            n.Z = Math.Cos(theta2) * Math.Sin(theta3);
                            p.X = 1.0 * n.X;
                            p.Y = 1.0 * n.Y;
                            p.Z = 1.0 * n.Z;

                            GL.Normal3(-n.X, -n.Y, -n.Z);
                            GL.Vertex3(p.X, p.Y, p.Z);

                            n.X = Math.Cos(theta1) * Math.Cos(theta3);
                            n.Y = Math.Sin(theta1);
                            n.Z = Math.Cos(theta1) * Math.Sin(theta3);
                            p.X = 1.0 * n.X;
                            p.Y = 1.0 * n.Y;
                            p.Z = 1.0 * n.Z;

                            GL.Normal3(-n.X, -n.Y, -n.Z);
                            GL.Vertex3(p.X, p.Y, p.Z);
                        }
                    }
                    GL.End();
                }

                GL.EndList();
                // now that we have the Draw call list created and populated we
                // call the function recursively to create the half sphere
                DrawHalfSphere(F1, Radius, Precision);
            }
        }// CreateHalfSphere 

        /// <summary>
        /// Draws a torus around the z axis centred at the origin: numMajor quad strips around the
        /// ring, each with numMinor + 1 vertex pairs around the tube. No normals are emitted, so
        /// vertices take whatever normal is current. The whole shape sits under a name pushed onto
        /// the selection name stack.
        /// </summary>
        public static void DrawTorus(OpenGLForm F1, double majorRadius, double minorRadius, int numMajor, int numMinor)
        {
            // end_ok_0 is false while a Begin is open and end_ok_1 while the name is pushed; the
            // catch undoes only what is still open.
            bool end_ok_0 = true;
            bool end_ok_1 = true;
            try
            {
                {
                    double majorStep;
                    double minorStep;
                    majorStep = 2 * Math.PI / numMajor;
                    minorStep = 2 * Math.PI / numMinor;
                    {
                        GL.PushName(0);    // PICKEL
                        end_ok_1 = false;
                        for (int i = 0; i < numMajor; ++i)
                        {
                            double a0, a1, x0, x1, y0, y1;
                            int j;
                            // a0 and a1 bound this strip's slice of the ring; each vertex pair
                            // places the same tube point at both bounding angles.
                            a0 = i * majorStep; a1 = a0 + majorStep;
                            {
                                x0 = Math.Cos(a0); y0 = Math.Sin(a0);
                                x1 = Math.Cos(a1); y1 = Math.Sin(a1);
                                GL.Begin(BeginMode.QuadStrip);
                                end_ok_0 = false;
                                // j = numMinor reaches 2π and closes the tube ring.
                                for (j = 0; j <= numMinor; ++j)
                                {
                                    double b;
                                    double cosB, radiusBC;
                                    double z;

                                    b = j * minorStep;
                                    cosB = Math.Cos(b);
                                    // Distance from the z axis: b = 0 gives majorRadius +
                                    // minorRadius on the outer equator and b = π gives majorRadius
                                    // - minorRadius on the inner one, while z = minorRadius · sin
                                    // b.
                                    radiusBC = minorRadius * cosB + majorRadius;
                                    z = minorRadius * Math.Sin(b);

                                    GL.Vertex3(x0 * radiusBC, y0 * radiusBC, z);
                                    GL.Vertex3(x1 * radiusBC, y1 * radiusBC, z);
                                }
                                end_ok_0 = true;
                                GL.End();
                            }
                        }
                        GL.PopName();    // PICKEL
                    }
                }
            }
            catch (Exception err)
            {
                if (end_ok_1 == false)
                {
                    GL.PopName();    // PICKEL
                }
                if (end_ok_0 == false)
                {
                    GL.End();
                }

                CheckError(F1);
                if (showerrormessage)
                {
                    if ((Environment.MachineName == "WORKSTATION-A") || (Environment.MachineName == "WORKSTATION-B"))
                    {
                        MELNOTOR.Macro.g_f_f(majorRadius.ToString() + "   minorRadius   " + minorRadius + "   numMajor   " + numMajor + "   numMinor   " + numMinor);
                        MELNOTOR.Macro.g_f_f(err);
                        F1.Text = " ! " + F1.GuideLineVersion;
                    }
                }
                MELNOTOR.Macro.g_f_f("\r\n  ");
                for (int idx = 0; idx < OpenGLForm.ErrorString.Count; idx++)
                {
                    MELNOTOR.Macro.g_f_f(OpenGLForm.ErrorString[idx] + "\r\n");
                }
                showerrormessage = false;
            }
        }

    }
}
