/*
 * Holds a preview's pixel positions and turns them into OpenGL vertex data. UpdateVBO scales the
 * positions to a window size and stores them in the preview's VertexBufferClass. SendVertexData
 * then uploads them, but only to a buffer that was created because an OpenGL context was current
 * when the object was built.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace ZenriVel.PixelEditor.Core
{
	public class PreviewClass
	{
		private readonly int m_Width;
		private readonly int m_Height;
		private readonly List<Point> m_Pixels;

		public PreviewClass(string name, int width, int height, List<Point> pixels)
		{
			Name = name;
			m_Width = width;
			m_Height = height;
			m_Pixels = pixels;
			vbo = new VertexBufferClass();
		}

		public string Name { get; private set; }

		public VertexBufferClass vbo { get; private set; }

		/// <summary>
		/// Scales each pixel from the preview's own size to the window's, two floats a pixel.
		/// </summary>
		public void UpdateVBO(int windowWidth, int windowHeight)
		{
			// Interleaved x and y, two floats a pixel.
			float[] vertices = new float[m_Pixels.Count * 2];
			for (int i = 0; i < m_Pixels.Count; i++)
			{
				// The pixel is scaled from the preview's size to the window's: X 25 in a 100-wide
				// preview shown 400 wide gives 100.
				vertices[i * 2] = m_Pixels[i].X * (float)windowWidth / m_Width;
				vertices[i * 2 + 1] = m_Pixels[i].Y * (float)windowHeight / m_Height;
			}
			vbo.Vertices = vertices;
		}
	}

	public class VertexBufferClass
	{
		private readonly int m_Buffer;

		public VertexBufferClass()
		{
			// Buffers can only be created with a current OpenGL context.
			if (GraphicsContext.CurrentContext != null)
			{
				// Without a current context no buffer exists, and SendVertexData does nothing.
				m_Buffer = GL.GenBuffer();
				BuffersCreated = true;
			}
		}

		public bool BuffersCreated { get; private set; }

		public float[] Vertices { get; set; }

		public void SendVertexData()
		{
			if (BuffersCreated && Vertices != null)
			{
				GL.BindBuffer(BufferTarget.ArrayBuffer, m_Buffer);
				// The byte count is four per float, and the whole array replaces the buffer's
				// contents on each call.
				GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(Vertices.Length * sizeof(float)), Vertices, BufferUsageHint.DynamicDraw);
			}
		}
	}
}
