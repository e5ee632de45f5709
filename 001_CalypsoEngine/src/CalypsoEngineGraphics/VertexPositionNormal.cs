/*
 * A vertex holding only a position and a normal. Its VertexDeclaration describes the 24-byte
 * layout, so XNA vertex buffers and draw calls can read it through IVertexType.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CalypsoEngineGraphics
{
	/// <summary>
	/// A custom vertex structure containing a position and normal data.
	/// </summary>
	public struct VertexPositionNormal : IVertexType
	{
		public Vector3 Position;
		public Vector3 Normal;

		public VertexPositionNormal(Vector3 position, Vector3 normal)
		{
			Position = position;
			Normal = normal;
		}

		/// <summary>
		/// The offsets must follow field order: Position takes bytes 0–11 (three floats), so Normal
		/// starts at byte 12.
		/// </summary>
		public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration
		(
			new VertexElement( 0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0)
		);

		VertexDeclaration IVertexType.VertexDeclaration
		{
			get { return VertexDeclaration; }
		}
	}
}
