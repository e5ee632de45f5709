using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace CalypsoEngineGraphics
{
    /// <summary>
    /// A textured, four-vertex rectangle positioned in 3D space.
    /// </summary>
    public class Quad
    {
        /// <summary>
        /// Primary reference to the assigned Texture2D.
        /// </summary>
        Texture2D texture;

        /// <summary>
        /// Internal reference to the position in 3D space of the quad.
        /// It is controlled through the Position accessor.
        /// </summary>
        Vector3 Origin;

        /// <summary>
        /// Public reference to the position in 3D space for the upper-left
        /// corner of the quad.
        /// </summary>
        public Vector3 UpperLeft;

        /// <summary>
        /// Public reference to the position in 3D space for the lower-left
        /// corner of the quad.
        /// </summary>
        public Vector3 LowerLeft;

        /// <summary>
        /// Public reference to the position in 3D space for the upper-right
        /// corner of the quad.
        /// </summary>
        public Vector3 UpperRight;

        /// <summary>
        /// Public reference to the position in 3D space for the lower-right
        /// corner of the quad.
        /// </summary>
        public Vector3 LowerRight;

        /// <summary>
        /// Public reference (to limit computation) where the relative Y+ or UP for the quad will be.
        /// </summary>
        public Vector3 Up;

        /// <summary>
        /// Public reference (to limit computation) where the relative X- or LEFT for the quad will be.
        /// </summary>
        public Vector3 Left;

        /// <summary>
        /// Private reference that holds the width of the quad before it is transformed using the translation matrix.
        /// </summary>
        float width;

        /// <summary>
        /// Private reference that holds the height of the quad before it is transformed using the translation matrix.
        /// </summary>
        float height;

        /// <summary>
        /// The primary reference to the vertices of the quad, which make up the entire object itself.
        /// </summary>
        public VertexPositionNormalTexture[] Vertices;

        /// <summary>
        /// The reference to the order through which the quad is looped, to create the object.
        /// </summary>
        public Int16[] Indexes;

        /// <summary>
        /// The accessor for the Position (by default, the center) of the quad.  All calculations
        /// occur when this field is set.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return Origin;
            }
            set
            {
                Origin = value;
                // mid is the centre of the top edge. Example: position (0,0,0), Up (0,1,0), Left
                // (-1,0,0), width 4, height 2 gives mid (0,1,0), UpperLeft (-2,1,0), UpperRight
                // (2,1,0), LowerLeft (-2,-1,0), LowerRight (2,-1,0).
                Vector3 mid = Up * height / 2f + value;
                UpperLeft = mid + Left * width / 2f;
                UpperRight = mid - Left * width / 2f;
                LowerLeft = UpperLeft - Up * height;
                LowerRight = UpperRight - Up * height;

                // This resets texture coordinates to the full 0-1 range, replacing any set with
                // the four-argument FillVertices.
                FillVertices();
            }
        }

        /// <summary>
        /// Left is not recomputed here, so corners assume the new Up is still perpendicular to it;
        /// non-unit vectors scale the quad.
        /// </summary>
        public void SetUpVector(Vector3 upVector)
        {
            Up = upVector;
            Position = Origin;
        }

        void SetNormal(Vector3 normal)
        {
            // Normals are written only here; FillVertices leaves them unchanged.
            for (int i = 0; i < Vertices.Length; ++i)
	        {
                Vertices[i].Normal = normal;
            }
        }

        /// <summary>
        /// Constructs the object from the input position and a Texture2D reference.
        /// </summary>
        /// <param name="origin">The center coordinates (in XNA 3D space) determining where the quad is placed in space.</param>
        /// <param name="normal">The direction (orientation in X, Y, and Z coordinates) the quad is oriented in space.</param>
        /// <param name="width">The constant width value.</param>
        /// <param name="height">The constant height value.</param>
        public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height, Texture2D texture)
        {
            this.width = width;
            this.height = height;
            this.texture = texture;

            Vertices = new VertexPositionNormalTexture[4];
            Indexes = new Int16[6];

            Origin = origin;
            Up = up;

            // Cross(normal, up) gives the left direction, e.g. normal (0,0,1) and up (0,1,0) give
            // (-1,0,0).
            Left = Vector3.Cross(normal, Up);

            Vector3 mid = Up * height / 2f + origin;

            UpperLeft = mid + Left * width / 2f;
            UpperRight = mid - Left * width / 2f;
            LowerLeft = UpperLeft - Up * height;
            LowerRight = UpperRight - Up * height;

            FillVertices();
            SetNormal(normal);
        }

        /// <summary>
        /// Private accessor that fills the vertices using the default texture coordinates.
        /// </summary>
        void FillVertices()
        {
            FillVertices(0, 0, 1, 1);
        }

        /// <summary>
        /// Public accessor that allows the caller to fill the vertices using arbitrary texture coordinates.
        /// </summary>
        /// <param name="top">A percentage-of-height value, with 0 being the top and 1 being the bottom.</param>
        /// <param name="left">A percentage-of-width value, with 0 being the left and 1 being the right side.</param>
        /// <param name="right">A percentage-of-width value, with 0 being the left and 1 being the right side.</param>
        /// <param name="bottom">A percentage-of-height value, with 0 being the top and 1 being the bottom.</param>
        public void FillVertices(float top, float left, float right, float bottom)
        {
            Vector2 upperLeftUV = new Vector2(left, top);   // 0,0 must be upper left
            Vector2 upperRightUV = new Vector2(right, top); // 1,0 must be upper right
            Vector2 lowerLeftUV = new Vector2(left, bottom);// 0,1 must be lower left
            Vector2 lowerRightUV = new Vector2(right, bottom); // 1,1 must be lower right

            // Vertex order is lower-left, upper-left, lower-right, upper-right. The indexes form
            // two triangles sharing the upper-left to lower-right diagonal; their winding decides
            // which face is culled.
            Vertices[0].Position = LowerLeft;
            Vertices[0].TextureCoordinate = lowerLeftUV;

            Vertices[1].Position = UpperLeft;
            Vertices[1].TextureCoordinate = upperLeftUV;

            Vertices[2].Position = LowerRight;
            Vertices[2].TextureCoordinate = lowerRightUV;

            Vertices[3].Position = UpperRight;
            Vertices[3].TextureCoordinate = upperRightUV;

            Indexes[0] = 0;
            Indexes[1] = 1;
            Indexes[2] = 2;
            Indexes[3] = 2;
            Indexes[4] = 1;
            Indexes[5] = 3;
        }

        /// <summary>
        /// Offsets follow the field sizes: Position takes 12 bytes, Normal 12 more, so
        /// TextureCoordinate starts at 24 and each vertex is 32 bytes.
        /// </summary>
        static VertexDeclaration vertexDeclaration = new VertexDeclaration
            (
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
                new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
            );

        public void Draw(Color color)
        {
            DrawManager.DrawQuad(texture, color, Vertices);
        }
    }
}
