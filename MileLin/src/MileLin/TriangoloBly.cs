namespace MileLin
{
    /// <summary>
    /// classe di un triangolo del solido Bly..contiene tre punti
    /// </summary>
    public class TriangoloBly
    {
        /// <summary>
        /// Each row holds one vertex as x, y, z.
        /// </summary>
        public float[][] V = new float[3][];

        public TriangoloBly(float[] V_1, float[] V_2, float[] V_3)
        {
            for (int i = 0; i < 3; i++)
                V[i] = new float[3];

            // Components are copied, so later changes to the caller's arrays do not reach the
            // triangle. Each argument needs at least three elements.
            for (int i = 0; i < 3; i++)
            {
                V[0][i] = V_1[i];
                V[1][i] = V_2[i];
                V[2][i] = V_3[i];
            }
        }
    }
}
