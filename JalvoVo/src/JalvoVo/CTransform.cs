/*
 * Holds a transform as scale, rotation and translation vectors plus a separate rotation value. The
 * vector fields are created once, and the setters write into them through CVector3d's own Copy
 * method. The getters return those same field objects, so a caller that changes a returned vector
 * changes this transform.
 */
using System;
using JalvoVo;

namespace JalvoVo
{
    [System.Serializable]
    public class CTransform
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the setters always have an
        /// instance to copy into.
        /// </summary>
        private CVector3d m_Scale = new CVector3d();
        private CVector3d m_Rotation = new CVector3d();
        private CVector3d m_Translation = new CVector3d();
        private double m_ValueRotation;

        public CTransform()
        {
            // The constructor does not set rotation, so it keeps whatever a new CVector3d holds.
            SetScale(new CVector3d(1.0, 1.0, 1.0));
            SetTranslation(new CVector3d(0.0, 0.0, 0.0));
            SetValueRotation(0.0);
        }

        public void Clear()
        {
            SetScale(new CVector3d(1.0, 1.0, 1.0));
            SetTranslation(new CVector3d(0.0, 0.0, 0.0));
            // Clear, unlike the constructor, sets rotation to zero explicitly.
            SetRotation(new CVector3d(0.0, 0.0, 0.0));
            SetValueRotation(0.0);
        }

        /// <summary>
        /// Every part is read through the source's getters, so a null source throws
        /// NullReferenceException before any field changes.
        /// </summary>
        public void Copy(CTransform pTransform)
        {
            SetScale(pTransform.GetScale());
            SetTranslation(pTransform.GetTranslation());
            SetRotation(pTransform.GetRotation());
            SetValueRotation(pTransform.GetValueRotation());
        }

        public CVector3d GetScale()
        {
            return (m_Scale);
        }

        public CVector3d GetRotation()
        {
            return (m_Rotation);
        }

        public CVector3d GetTranslation()
        {
            return (m_Translation);
        }

        public double GetValueRotation()
        {
            return (m_ValueRotation);
        }


        public void SetScale(CVector3d vector)
        {
            m_Scale.Copy(vector);
        }

        public void SetRotation(CVector3d vector)
        {
            m_Rotation.Copy(vector);
        }

        public void SetTranslation(CVector3d vector)
        {
            m_Translation.Copy(vector);
        }

        public void SetValueRotation(double value)
        {
            m_ValueRotation = value;
        }
    }
}
