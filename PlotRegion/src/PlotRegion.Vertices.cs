using System;

namespace TalviMex.Control
{
	internal class Vertex2D
	{
		/// <summary>
		/// Represents the coordinates of vertices in the real world
		/// </summary>
		public double X, Y;
		/// <summary>
		/// Represents the coordinates on the screen
		/// </summary>
		public int rx, ry;

        public Vertex2D(double x, double y)
		{
			X = x;
			Y = y;
		}
		/// <summary>
		/// Perform a geometric scaling
		/// </summary>
		/// <param name="sx">Scaling of X ranges</param>
		/// <param name="sy">Scaling of Y ranges</param>
		/// <param name="a">Set the center of scale in this point</param>
		public void Scale(double sx, double sy, Vertex2D a)
		{
			this.X = a.X + (this.X - a.X) * sx;
			this.Y = a.Y + (this.Y - a.Y) * sy;
		}
		/// <summary>
		/// Perform the Transposition
		/// </summary>
		public void Transpose(int incX, int incY)
		{
			this.X += incX;
			this.Y += incY;
		}
		/// <summary>
		/// Perform the Perspective transformation, only for 2 dimensions
		/// </summary>
		/// <param name="cnx">X Position of reference point for perspective</param>
		/// <param name="cny">Y Position of reference point for perspective</param>
		public void Perspective(int cnx, int cny)
		{
			this.rx = Convert.ToInt32(cnx + this.X);
			this.ry = Convert.ToInt32(cny - this.Y);
		}
	}

	internal class Vertex3D
	{
		/// <summary>
		/// Represents the coordinates of vertices in the real world
		/// </summary>
		public double X, Y, Z;
		/// <summary>
		/// Represents the coordinates on the screen
		/// </summary>
		public int rx, ry;

        public Vertex3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}
		/// <summary>
		/// Perform the geometric rotation
		/// </summary>
		/// <param name="sinX">sine of the angle of rotation on the X axis</param>
		/// <param name="cosX">cosine of the angle of rotation on the X axis</param>
		/// <param name="sinY">sine of the angle of rotation on the Y axis</param>
		/// <param name="cosY">cosine of the angle of rotation on the Y axis</param>
		/// <param name="sinZ">sine of the angle of rotation on the Z axis</param>
		/// <param name="cosZ">cosine of the angle of rotation on the Z axis</param>
		public void Rotate(double sinX, double cosX, double sinY, double cosY, double sinZ, double cosZ, Vertex3D a)
		{
			double y, x;

			y = a.Y + (this.Y - a.Y) * cosX - (this.Z - a.Z) * sinX;
			this.Z = a.Z + (this.Y - a.Y) * sinX + (this.Z - a.Z) * cosX;
			this.Y = y;

			x = a.X + (this.X - a.X) * cosY + (this.Z - a.Z) * sinY;
			this.Z = a.Z - (this.X - a.X) * sinY + (this.Z - a.Z) * cosY;
			this.X = x;

			x = a.X + (this.X - a.X) * cosZ - (this.Y - a.Y) * sinZ;
			this.Y = a.Y + (this.X - a.X) * sinZ + (this.Y - a.Y) * cosZ;
			this.X = x;
		}
		/// <summary>
		/// Perform the geometric scaling
		/// </summary>
		/// <param name="sx">Scaling of X ranges</param>
		/// <param name="sy">Scaling of Y ranges</param>
		/// <param name="sz">Scaling of Z ranges</param>
		/// <param name="a">Set the center of scale in this point</param>
		public void Scale(double sx, double sy, double sz, Vertex3D a)
		{
			this.X = a.X + (this.X - a.X) * sx;
			this.Y = a.Y + (this.Y - a.Y) * sy;
			this.Z = a.Z + (this.Z - a.Z) * sz;
		}
		/// <summary>
		/// Perform the Transposition
		/// </summary>
		public void Transpose(double incX, double incY, double incZ)
		{
			this.X += incX;
			this.Y += incY;
			this.Z += incZ;
		}
		/// <summary>
		/// Perform the Perspective transformation
		/// </summary>
		/// <param name="cnx">X Position of reference point for perspective</param>
		/// <param name="cny">Y Position of reference point for perspective</param>
		/// <param name="dist">Z Position of reference point for perspective</param>
		public void Perspective(int cnx, int cny, int dist)
		{
			double dz;

			dz = this.Z / dist + 1;
			this.rx = (int)(cnx + this.X / dz);
			this.ry = (int)(cny - this.Y / dz);
		}
	}
	/// <summary>
	/// A 2D point drawn as a marker or a label (third column of a plotted matrix): its text, font
	/// size (float.MinValue = the plot's font) and colour (Color.Empty = the axis colour).
	/// </summary>
	internal class Vertex2DText : Vertex2D
	{
		public string Text;
		public float FontHeight = float.MinValue;
		public System.Drawing.Color TextColor = System.Drawing.Color.Empty;

		public Vertex2DText(double x, double y, string text) : base(x, y)
		{
			Text = text;
		}
	}
}
