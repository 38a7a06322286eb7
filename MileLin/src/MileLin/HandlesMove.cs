/*
 * Declares an abstract Handles subtype with no state of its own; subclasses must implement its
 * four internal abstract members, and both constructors only pass their arguments to Handles.
 */
namespace MileLin
{
    #region HandlesMove

    public abstract class HandlesMove : Handles
    {
        abstract internal bool CursorOverHandle(int x, int y);
        abstract internal void RenderMove();
        abstract internal double[] MoveHandle(int x, int y);
        /// <summary>
        /// Returns its two results through the out parameters dist and ang.
        /// </summary>
        abstract internal void EvaluatTextureCoordsH(double[] punto, double[] xyz, out double dist, out double ang);

        public HandlesMove(RenderC R_) : base(R_)
        {
        }

        public HandlesMove(RenderC R_, bool showFly) : base(R_, showFly)
        {
        }
    }

    #endregion HandlesMove
}
