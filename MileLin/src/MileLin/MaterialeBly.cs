namespace MileLin
{
    /// <summary>
    /// OpenGL material of a colour: RGBA diffuse, ambient, emission and specular, and shininess.
    /// notsave marks a default material made for drawing, which is not written to the file.
    /// </summary>
    public class MaterialeBly
    {
        public float[] diffuse, ambient, emission, specular;
        public float shiness;
        public bool notsave;

        public MaterialeBly(float[] diffuse_, float[] ambient_, float[] emission_, float[] specular_, float shiness_)
        {
            diffuse = diffuse_;
            ambient = ambient_;
            emission = emission_;
            specular = specular_;
            shiness = shiness_;
        }
    }

    /// <summary>
    /// A material of an OBJ .mtl library: its name, transparency, texture file (Tex) and, once
    /// loaded, the texture and its (u,v) per vertex.
    /// </summary>
    public class MaterialeBlyObj : MaterialeBly
    {
        public string nome;
        public float transparency;
        public string Tex;
        public TextureBly Texture;
        public float[] uv;

        public MaterialeBlyObj(string nome_)
            : base(null, null, null, null, 0)
        {
            nome = nome_;
        }
    }
}
