/*
 * Holds scale, rotation and translation vectors plus a separate rotation angle. Every vector
 * setter and both copy methods pass components through Set into the vectors this object already
 * holds. Because of this, references returned by the getters stay valid and follow later changes.
 * Dispose releases the three vectors.
 */
using System; 
using System.Runtime.InteropServices; 

public class CTransform: IDisposable 
    { 

			private readonly   CVector3d m_Scale; 	
			private readonly   CVector3d m_Rotation; 	
			private readonly   CVector3d m_Translation; 
			private   float m_ValueRotation; 


			
			/// <summary>
			/// Resets scale to (1, 1, 1), translation to (0, 0, 0) and the angle to 0, but leaves
			/// the rotation vector's components as they are. The using blocks dispose each
			/// temporary vector once its components have been copied.
			/// </summary>
			public void Clear( ) 
			{ 
				
				using (CVector3d scale = new CVector3d(1.0f, 1.0f, 1.0f))
				{
					m_Scale.Set(scale.x(), scale.y(), scale.z());
				}
				using (CVector3d translation = new CVector3d(0.0f, 0.0f, 0.0f))
				{
					m_Translation.Set(translation.x(), translation.y(), translation.z());
				}
				m_ValueRotation=0.0f;
				
			} 
			
			/// <summary>
			/// These return the held vectors themselves, so a caller that calls Set on one alters
			/// this transform.
			/// </summary>
			public CVector3d GetScale() { return m_Scale; } 
			public CVector3d GetRotation() { return m_Rotation;   } 
			public CVector3d GetTranslation() { return m_Translation; } 
			public float GetValueRotation() { return m_ValueRotation;   } 
			
			
			/// <summary>
			/// Copies the three components instead of keeping the argument, so the caller's vector
			/// is not referenced afterwards.
			/// </summary>
			public void SetScale( CVector3d pVector ) {  m_Scale.Set( pVector.x(), pVector.y(), pVector.z()); } 
			public void SetScaleFrom( CVector3d vector ) 
			{
				m_Scale.Set( vector.x(), vector.y(), vector.z());
			} 
			public void SetRotation( CVector3d pVector ) {  m_Rotation.Set( pVector.x(), pVector.y(), pVector.z());   } 
			public void SetRotationFrom( CVector3d vector ) 
			{
				m_Rotation.Set( vector.x(), vector.y(), vector.z()); 
			} 
			public void SetTranslation( CVector3d pVector ) {  m_Translation.Set( pVector.x(), pVector.y(), pVector.z());  } 
			public void SetTranslationFrom( CVector3d vector ) 
			{ 
				m_Translation.Set( vector.x(), vector.y(), vector.z());
			} 
			public void SetValueRotation( float value ) {  m_ValueRotation=value;    } 
	
	
			
			
			/// <summary>
			/// Copies all four parts by value, reading the other transform's private fields
			/// directly. CopyFrom below performs the same steps.
			/// </summary>
			public void Copy( CTransform pTransform ) 
			{ 
				CVector3d scale = pTransform.m_Scale; 
				m_Scale.Set( scale.x(), scale.y(), scale.z()); 		
				
				CVector3d translation = pTransform.m_Translation; 
				m_Translation.Set( translation.x(), translation.y(), translation.z()); 		
				
				
				CVector3d rotation = pTransform.m_Rotation; 
				m_Rotation.Set( rotation.x(), rotation.y(), rotation.z()); 
							
				float valueRotation = pTransform.m_ValueRotation; 
				m_ValueRotation=valueRotation; 
				 
				
			} 
			
			 
			
			public void CopyFrom( CTransform transform )
			{
					CVector3d scale = transform.m_Scale;
					m_Scale.Set(scale.x(), scale.y(), scale.z());
					CVector3d translation = transform.m_Translation;
					m_Translation.Set(translation.x(), translation.y(), translation.z());
					CVector3d rotation = transform.m_Rotation;
					m_Rotation.Set(rotation.x(), rotation.y(), rotation.z());
					float valueRotation = transform.m_ValueRotation;
					m_ValueRotation = valueRotation;
			}

		 
			//--------------------------------------------------------------
			// Dispose
			//
			//--------------------------------------------------------------
			protected virtual void Dispose(  [MarshalAs(UnmanagedType.U1)]   bool disposing ) 
			{
				// The nested try/finally blocks make sure rotation and scale are still disposed
				// even if an earlier Dispose call throws.
				if( disposing ) 
				{ 
					try
					{
						m_Translation.Dispose();
					}
					finally
					{
						try
						{
							m_Rotation.Dispose();
						}
						finally
						{
							m_Scale.Dispose();
						}
					}
				} 
			}
		 
			//--------------------------------------------------------------
			// Dispose
			//
			//--------------------------------------------------------------
			public void Dispose() 
			{ 
				// Runs the cleanup, then tells the runtime not to run a finalizer for this object.
				Dispose(true);   
				GC.SuppressFinalize((object)this);   
			} 
			

    }
