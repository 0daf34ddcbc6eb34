using TalviMex.Manager;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using TabsControl = TalviMex.Handheld.TabsControl;

/// <summary>
/// Клас кнопки із зображенням на поверхні і виділенням кордонів.
/// </summary>
public sealed class StateButton : PictureBox
{
	private EventHandler clicked;
	private Image[] images;
	private String[] labels;
	private String[] tooltips;
	private Font font;
	private int offsetX;
	private int offsetY;

	private int stateIndex;

	/// <summary>
	/// Ознаки додавання суфікса до тексту для кожного напрямку натискання.
	/// </summary>
	public Boolean[] appendSuffix = new Boolean[] { false, false, false, false, false };

	private Brush brush = new SolidBrush(Color.Black);
	private Pen pen = new Pen(Color.Black);

	private Boolean pressed;

	private Control pressedControl;
	private int lastZone = -1;

	/// <summary>
	/// Конструктор класу кнопки із зображенням на поверхні і виділенням кордонів.
	/// </summary>
	/// <param name="width">Ширина кнопки.</param>
	/// <param name="height">Висота кнопки.</param>
	/// <param name="fontSize">Розмір тексту на кнопці</param>
	public StateButton(int width, int height, int fontSize)
	{
		this.font = new Font(StringLookup.GetString(-1722071149), fontSize, FontStyle.Regular);
		this.Size = new Size(width, height);
	}

	/// <summary>
	/// Додає обробник натискання кнопки.
	/// </summary>
	[MethodImpl(MethodImplOptions.Synchronized)]
	public void AddClicked(EventHandler value)
	{
		clicked += value;
	}

	[MethodImpl(MethodImplOptions.Synchronized)]
	public void RemoveClicked(EventHandler value)
	{
		clicked -= value;
	}

	/// <summary>
	/// Отримати або задати зображення на кнопці.
	/// </summary>
	public Image[] Images()
	{
		return images;
	}

	public void Images(Image[] value)
	{
		// Записуєм масив значень
		images = value;
		Invalidate();
	}

	/// <summary>
	/// Отримати або задати масив тексту на кнопці.
	/// </summary>
	public String[] Labels()
	{
		return labels;
	}

	public void Labels(String[] value)
	{
		// Записуєм масив значень
		labels = value;
		Invalidate();
	}

	/// <summary>
	/// Отримати або задати массив текста всплывающих подсказок.
	/// </summary>
	public String[] Tooltips()
	{
		return tooltips;
	}

	public void Tooltips(String[] value)
	{
		// Записуєм масив значень
		tooltips = value;
		Invalidate();
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		if (images != null || labels != null)
		{
			// Відрисуём поверхню кнопки
			e.Graphics.FillRectangle(new SolidBrush(
				Color.FromArgb(236, 233, 216)), 0, 0, this.Width, this.Height);

			if (this.Enabled)
			{
				if (images == null || images[stateIndex] == null)
				{
					e.Graphics.DrawString(labels[stateIndex], font, brush,
						this.Width / 2 - e.Graphics.MeasureString(labels[stateIndex],
						font).Width / 2 + offsetX, this.Height / 2 -
						e.Graphics.MeasureString(labels[stateIndex], font).Height /
						2 + offsetY - 1);
				}
				else
				{
					e.Graphics.DrawImage(images[stateIndex], offsetX, offsetY);
				}
				if (pressed)
				{
					// Set help text button
					TabsControl.timerErrorHide.Enabled = false;
					if (tooltips != null && stateIndex < tooltips.Length)
					{
						if (tooltips[stateIndex] != null && tooltips[stateIndex] != String.Empty)
						{
							TabsControl.er.Text = tooltips[stateIndex];
							Size helpButtonSize = TabsControl.er.RealSize();
							int x = 0, y = 0;
							if (this.Parent.Parent.ClientSize.Width - this.Parent.Left < helpButtonSize.Width)
							{
								x = this.Parent.Parent.ClientSize.Width - helpButtonSize.Width;
							}
							else
							{
								x = this.Parent.Left;
							}
							if (this.Parent.Location.Y - helpButtonSize.Height >= 0)
							{
								y = this.Parent.Location.Y - helpButtonSize.Height;
							}
							else
							{
								y = this.Parent.Bottom;
							}
							TabsControl.er.Location = new Point(x, y);
							TabsControl.timerErrorShow.Enabled = true;
						}
						else if (this.Parent.Parent.Controls.Contains(TabsControl.er))
						{
							this.Parent.Parent.Controls.Remove(TabsControl.er);
						}
					}
					else if (this.Parent.Parent.Controls.Contains(TabsControl.er))
					{
						this.Parent.Parent.Controls.Remove(TabsControl.er);
					}
				}
				else if ((this == pressedControl))
				{
					TabsControl.timerErrorHide.Enabled = false;
					TabsControl.timerErrorHide.Enabled = true;
					TabsControl.timerErrorShow.Enabled = false;
					pressedControl = null;
				}
			}

			// Малюєм межі
			Pen pn = new Pen(GlobalParams.buttonL);
			if (labels[1] != String.Empty)
			{
				e.Graphics.DrawLine(pn, 1 + offsetX, 1 + offsetY,
					this.Width - 2 + offsetX, 1 + offsetY);
			}
			if (labels[2] != String.Empty)
			{
				e.Graphics.DrawLine(pn, 1, this.Height - 2,
					this.Width - 2, this.Height - 2);
			}
			if (labels[3] != String.Empty)
			{
				e.Graphics.DrawLine(pn, 1 + offsetX, 1 + offsetY,
					1 + offsetX, this.Height - 2 + offsetY);
			}
			if (labels[4] != String.Empty)
			{
				e.Graphics.DrawLine(pn, this.Width - 2, 1,
					this.Width - 2, this.Height - 2);
			}

			// Малюєм рамку навколо кнопки
			e.Graphics.DrawRectangle(
				new Pen(Color.Black),
				0 + offsetX, 0 + offsetY, this.Width - 1, this.Height - 1);
			e.Graphics.DrawRectangle(
				new Pen(Color.Black),
				0, 0, this.Width - 1, this.Height - 1);

		}
		base.OnPaint(e);
	}

	protected override void OnEnabledChanged(EventArgs e)
	{
		base.OnEnabledChanged(e);

		offsetX = 0;
		offsetY = 0;
		stateIndex = 0;
		Invalidate();
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left)
		{
			pressed = true;
			pressedControl = this;

			offsetX = 1;
			offsetY = 1;
			stateIndex = 0;
			Invalidate();
		}
		base.OnMouseDown(e);
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left && pressed)
		{
			int z = -1;
			if (e.X >= 0 && e.X <= this.Width && e.Y >= 0 && e.Y <= this.Height)
			{
				z = 0;

				offsetX = 1;
				offsetY = 1;
				stateIndex = 0;
			}
			else if (e.X >= 0 && e.X <= this.Width && e.Y < 0 && labels[1] != String.Empty)
			{
				z = 1;

				offsetX = 1;
				offsetY = 1;
				stateIndex = 1;
			}
			else if (e.X >= 0 && e.X <= this.Width && e.Y > this.Height && labels[2] != String.Empty)
			{
				z = 2;

				offsetX = 1;
				offsetY = 1;
				stateIndex = 2;
			}
			else if (e.X < 0 && e.Y >= 0 && e.Y <= this.Height && labels[3] != String.Empty)
			{
				z = 3;

				offsetX = 1;
				offsetY = 1;
				stateIndex = 3;
			}
			else if (e.X > this.Width && e.Y >= 0 && e.Y <= this.Height && labels[4] != String.Empty)
			{
				z = 4;

				offsetX = 1;
				offsetY = 1;
				stateIndex = 4;
			}
			else
			{
				z = 5;

				offsetX = 0;
				offsetY = 0;
				stateIndex = 0;
			}

			if (lastZone != z)
			{
				Invalidate();
			}
			lastZone = z;
		}
		base.OnMouseMove(e);
	}

	protected override void OnMouseUp(MouseEventArgs e)
	{
		if (e.Button == MouseButtons.Left && pressed)
		{
			if (clicked != null)
			{
				if (e.X >= 0 && e.X <= this.Width && e.Y >= 0 && e.Y <= this.Height)
				{
					if (labels[0] == Functions.Mat)
					{
						clicked.Invoke(this, new SelectionEventArgs(StringLookup.GetString(-1722072622)));
					}
					else
					{
						clicked.Invoke(this, new SelectionEventArgs(labels[0] + (appendSuffix[0] ? StringLookup.GetString(-1722070417) : String.Empty)));
					}
				}
				else if (e.X >= 0 && e.X <= this.Width && e.Y < 0 && labels[1] != String.Empty)
				{
					clicked.Invoke(this, new SelectionEventArgs(labels[1] + (appendSuffix[1] ? StringLookup.GetString(-1722070417) : String.Empty)));
				}
				else if (e.X >= 0 && e.X <= this.Width && e.Y > this.Height && labels[2] != String.Empty)
				{
					clicked.Invoke(this, new SelectionEventArgs(labels[2] + (appendSuffix[2] ? StringLookup.GetString(-1722070417) : String.Empty)));
				}
				else if (e.X < 0 && e.Y >= 0 && e.Y <= this.Height && labels[3] != String.Empty)
				{
					clicked.Invoke(this, new SelectionEventArgs(labels[3] + (appendSuffix[3] ? StringLookup.GetString(-1722070417) : String.Empty)));
				}
				else if (e.X > this.Width && e.Y >= 0 && e.Y <= this.Height && labels[4] != String.Empty)
				{
					clicked.Invoke(this, new SelectionEventArgs(labels[4] + (appendSuffix[4] ? StringLookup.GetString(-1722070417) : String.Empty)));
				}
			}

			offsetX = 0;
			offsetY = 0;
			stateIndex = 0;
			pressed = false;
			Invalidate();
		}
		base.OnMouseUp(e);
	}

}

/// <summary>
/// Клас, що описує натискання на кнопку.
/// </summary>
public sealed class SelectionEventArgs : EventArgs
{
	private String text;

	/// <summary>
	/// Конструктор класу, що описує натиснення на кнопку.
	/// </summary>
	/// <param name="value">Дані натиснення на кнопку.</param>
	public SelectionEventArgs(String value)
	{
		text = value;
	}

	/// <summary>
	/// Отримати або задати дані натиснення на кнопку.
	/// </summary>
	/// <returns>Повертає дані натиснення на кнопку.</returns>
	public String Text()
	{
		return text;
	}

	/// <summary>
	/// Отримати або задати дані натиснення на кнопку.
	/// </summary>
	/// <param name="value">Дані натиснення на кнопку.</param>
	public void Text(String value)
	{
		text = value;
	}

}
