/*
 * A material pairs a shader and an optional texture with a colour, a pass count and a render-queue
 * value. It is read from a binary reader with its shader and texture looked up by id in
 * ObjectManager, made by name, or copied from another material. Use binds the program, sets the
 * colour uniform at a slot that depends on the shader type, and binds the texture only when it
 * differs from the one already bound.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace VelroNor
{
    public class Material : BaseObject 
    {
        public int passCount;
        public int renderQueue;
        public Vector4 _color;
        public int shaderId;
        public int textureId;

        public Shader shader;
        public Texture texture;

        public GameObject gameObject;
		GraphicsContext graphics;

        public bool 			_shared;

        public Vector4 color
        {
            get { return _color; }
            set { SetColor(ref value); }
        }

        public Material(string name)
            : base(name)
        {
            _shared = true;
			graphics = Game.graphics; 
        }

        public Material(PSSBinaryReader reader)
            : base(reader)
        {
            passCount = reader.ReadInt32();
            renderQueue = reader.ReadInt32();
            _color = reader.ReadVector4();
            shaderId = reader.ReadInt32();
            textureId = reader.ReadInt32();
            // The ids are resolved at read time, so the referenced shader and texture must already
            // be registered with ObjectManager.
            shader = ObjectManager.Instance.GetObject<Shader>(shaderId);
            texture = ObjectManager.Instance.GetObject<Texture>(textureId);

            // An id of -1 leaves texture null, while any other id that does not resolve gets a new
            // 2×2 Texture instead.
            if (texture == null && textureId != -1) {
				texture = new Texture(2, 2, 0x7FFFFFFF);	
			}	
				
			_shared = true;
  			graphics = Game.graphics; 
        }

        /// <summary>
        /// The copy gets id -1 and _shared false, and it shares the source's shader and texture
        /// objects while holding its own colour.
        /// </summary>
        public Material(Material source)
            : base(-1, source.name)
        {
            color = source.color;
            passCount = source.passCount;
            renderQueue = source.renderQueue;
            shaderId = source.shaderId;
            textureId = source.textureId;
            shader = source.shader;
            texture = source.texture;
            _shared = false;
			graphics = source.graphics;
        }

        public void Dump(string indent)
        {
            // Needs a non-null shader; texture may be null.
            Console.WriteLine(string.Format("{0}[Material] \"{1}\" Shader {2}, Texture {3}",
                indent, name, shader.name, texture==null ? "null": texture.name));
        }
        public virtual void SetShader(ShaderType shaderType)
        {
            shader.SetShader(shaderType);
        }
        public virtual void Use(Material prevMat)
        {			
            // The program and texture are rebound only when they differ from the current ones,
            // which avoids repeated state changes.
            if (shader.program != graphics.GetShaderProgram())
            {
                graphics.SetShaderProgram(shader.program);
            }

            // The colour goes to uniform 1 for unlit alpha and the font shaders and to uniform 2
            // for VertexLightningColor, while VertexLit gets no colour.
            if (shader.shaderType == ShaderType.VertexLit)
            {
            }			
            else if (shader.shaderType == ShaderType.UnlitAlphaOpacity ||
				shader.shaderType == ShaderType.Font ||
                shader.shaderType == ShaderType.FontOutline ||
                shader.shaderType == ShaderType.FontClipped)
            {
                shader.program.SetUniformValue(1, ref _color);
            }
            else if (shader.shaderType == ShaderType.VertexLightningColor)
            {
                shader.program.SetUniformValue(2, ref _color);
            }
			
	        if (texture != null && graphics.GetTexture(0) != texture.texture)
					graphics.SetTexture(0, texture.texture);			
        }
        public void SetColor(ref Vector4 color)
        {
            _color = color;
        }
    }
}
