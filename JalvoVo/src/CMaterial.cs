/*
 * Holds a surface material as four RGBA colour arrays (ambient, diffuse, specular, emission) and a
 * one-element shininess array, all set to fixed defaults at construction. Getters hand out the
 * stored arrays themselves, and the setters and Copy overwrite their elements in place, so an
 * array obtained earlier keeps showing later changes. After Dispose all five fields are null, so
 * getters return null and setters throw.
 */
using System;
using System.Runtime.InteropServices; 
public class CMaterial : IDisposable 
{ 
	
	//material properties 
	private   float[] m_pAmbient;
	public    float[] m_pDiffuse;
	private   float[] m_pSpecular;
	private   float[] m_pShininess;
	private   float[] m_pEmission;

	/// <summary>
	/// Defaults are ambient (0, 0.33, 0.5, 1), opaque mid-grey diffuse (0.5 per colour channel),
	/// white specular, shininess 84 and opaque black emission. The chained assignments give several
	/// channels one shared value.
	/// </summary>
	public CMaterial()
	{
		float[] ambient = new float[4];
		float[] diffuse = new float[4];
		float[] specular = new float[4];
		float[] shininess = new float[1];
		float[] emission = new float[4];
		m_pAmbient = ambient;
		m_pDiffuse = diffuse;
		m_pSpecular = specular;
		m_pShininess = shininess;
		m_pEmission = emission;
		ambient[0] = 0f;
		ambient[1] = 0.33f;
		ambient[2] = 0.5f;
		ambient[3] = 1f;
		diffuse[0] = (diffuse[1] = (diffuse[2] = 0.5f));
		diffuse[3] = 1f;
		specular[0] = (specular[1] = (specular[2] = (specular[3] = 1f)));
		shininess[0] = 84f;
		emission[0] = (emission[1] = (emission[2] = 0f));
		emission[3] = 1f;
	}


	/// <summary>
	/// Each getter returns the live array, not a copy, so writing into it changes this material.
	/// </summary>
	public float[] GetAmbient() { return m_pAmbient; }
	public float[] GetDiffuse() { return m_pDiffuse; }
	public float[] GetSpecular() { return m_pSpecular; }
	public float[] GetShininess() { return m_pShininess; }
	public float[] GetEmission() { return m_pEmission; }

	/// <summary>
	/// Writes into the existing array instead of allocating a new one, so a reference returned
	/// earlier by GetAmbient stays valid. The other setters work the same way.
	/// </summary>
	public void SetAmbient( float r, float g, float b, float a ) 
	{
		float[] pAmbient = m_pAmbient;
		pAmbient[0] = r;
		pAmbient[1] = g;
		pAmbient[2] = b;
		pAmbient[3] = a;
	}
	public void SetDiffuse( float r, float g, float b, float a ) 
	{
		float[] pDiffuse = m_pDiffuse;
		pDiffuse[0] = r;
		pDiffuse[1] = g;
		pDiffuse[2] = b;
		pDiffuse[3] = a;
	}
	public void SetSpecular( float r, float g, float b, float a )
	{
		float[] pSpecular = m_pSpecular;
		pSpecular[0] = r;
		pSpecular[1] = g;
		pSpecular[2] = b;
		pSpecular[3] = a;
	}
	public void SetShininess( float value )
	{
		m_pShininess[0] = value;
	}
	public void SetEmission( float r, float g, float b, float a )
	{
		float[] pEmission = m_pEmission;
		pEmission[0] = r;
		pEmission[1] = g;
		pEmission[2] = b;
		pEmission[3] = a;
	}

	
	/// <summary>
	/// Copies element values through the setters, so the two materials end up equal but never share
	/// arrays.
	/// </summary>
	public void Copy( CMaterial pMaterial ) 
	{
		float[] pSpecular = pMaterial.m_pSpecular;
		SetSpecular( pSpecular[0], pSpecular[1], pSpecular[2], pSpecular[3] );
		float[] pAmbient = pMaterial.m_pAmbient;
		SetAmbient( pAmbient[0], pAmbient[1], pAmbient[2], pAmbient[3] );
		float[] pDiffuse = pMaterial.m_pDiffuse;
		SetDiffuse( pDiffuse[0], pDiffuse[1], pDiffuse[2], pDiffuse[3] );
		float[] pEmission = pMaterial.m_pEmission;
		SetEmission( pEmission[0], pEmission[1], pEmission[2], pEmission[3] );
		SetShininess( pMaterial.m_pShininess[0] );
	}


	
	
	protected virtual void Dispose( [MarshalAs(UnmanagedType.U1)]   bool disposing ) 
	{
		if( disposing ) 
		{ 
			m_pAmbient = null;
			m_pSpecular = null;
			m_pDiffuse = null;
			m_pShininess = null;
			m_pEmission = null;
		} 
	} 
	
	public void Dispose() 
	{ 
		Dispose(true);   
		GC.SuppressFinalize((object)this);   
	} 
} 
