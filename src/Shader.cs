/*
 * Pairs a ShaderProgram looked up in ShaderFactory with its type, render queue and LOD. The
 * program is found by name, by a type read from a stream, or later through SetShader, which keeps
 * the type and program in step. GetRequiredGeometry tells callers which vertex attributes the
 * current type needs.
 */
using System.Runtime;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;

namespace VelroNor
{
	public class Shader : BaseObject
	{
		public int maximumLOD;
		public int renderQueue;
		
		public ShaderType shaderType;
		
		public ShaderProgram program;
		
		/// <summary>
		/// program stays null and shaderType keeps its default until SetShader is called.
		/// </summary>
		public Shader(string name) : base(name){
		}
		
		public Shader(string name, int renderQueue, int maximumLOD) : base(name){
			this.maximumLOD = maximumLOD;
			this.renderQueue = renderQueue;
			
			program = ShaderFactory.Instance.FindShaderProgram(name, out shaderType);
		}
		
		public Shader(PSSBinaryReader reader) : base(reader)
		{
			// Read after the base fields in the order type, maximumLOD, renderQueue, so the stream
			// must be written in that order.
			shaderType = (ShaderType)reader.ReadInt32();
			
			maximumLOD = reader.ReadInt32();
			renderQueue = reader.ReadInt32();
			program = ShaderFactory.Instance.FindShaderProgram(shaderType);
		}
		
		public void SetShader(ShaderType shaderType)
		{
			this.shaderType = shaderType;
			program = ShaderFactory.Instance.FindShaderProgram(shaderType);	
		}
		
		public override void ReleaseResources ()
		{
			// Only drops this reference; SetShader can look the program up again.
			program = null;
		}
		
		//material containers has to convert shader to a form that our renderer can work with
		//we do not want to tweak the renderer each time we add a new shader
		public Geometry[] GetRequiredGeometry ()
		{
			// Types not listed fall to default and return null, so callers must handle a null
			// layout.
			switch(shaderType)
			{
				case ShaderType.Unlit:
				case ShaderType.UnlitAlpha:
				case ShaderType.UnlitAlphaOpacity:
				case ShaderType.Texture: 
				case ShaderType.Font: 
				case ShaderType.FontOutline: 
				case ShaderType.FontClipped: 
					return new Geometry[2]{ Geometry.Position, Geometry.Uv  };
				case ShaderType.VertexLit: 
					return new Geometry[3]{ Geometry.Position, Geometry.Normal, Geometry.Uv };
				case ShaderType.Trail:
					return new Geometry[3]{ Geometry.Position, Geometry.Uv, Geometry.ColorByte };
				case ShaderType.VertexLightningColor:
					return new Geometry[2]{ Geometry.Position, Geometry.Normal };
				default:
					break;
			}
			return null;
		}
	}
}
