using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Drarevia.DigiTaser {
/// <summary>
/// The main window: shows the image at its real size, takes the start point from a click on it,
/// runs the chosen Digitizer from there and lists the points it found, one per line.
/// </summary>
public class Form1 : Form
{
	private System.Drawing.Bitmap m_Bitmap;
	private FlowLayoutPanel bar = new FlowLayoutPanel();
	private PictureBox picture = new PictureBox();
	private NumericUpDown startX = new NumericUpDown();
	private NumericUpDown startY = new NumericUpDown();
	private ComboBox method = new ComboBox();
	private NumericUpDown tolerance = new NumericUpDown();
	private NumericUpDown jump = new NumericUpDown();
	private ProgressBar progress = new ProgressBar();
	private TextBox result = new TextBox();

	public Form1(string[] args)
	{
		Text = "DigiTaser";
		Size = new Size(900, 600);
		Panel imagePanel = new Panel();
		imagePanel.Dock = DockStyle.Fill;
		imagePanel.AutoScroll = true;
		picture.SizeMode = PictureBoxSizeMode.AutoSize;
		picture.MouseClick += PictureClick;
		imagePanel.Controls.Add(picture);
		result.Name = "Points";
		result.Dock = DockStyle.Right;
		result.Width = 250;
		result.Multiline = true;
		result.ReadOnly = true;
		result.ScrollBars = ScrollBars.Vertical;
		bar.Dock = DockStyle.Top;
		bar.AutoSize = true;
		Controls.Add(imagePanel);
		Controls.Add(result);
		Controls.Add(bar);

		AddButton("Open", OpenClick);
		AddField("X", startX);
		AddField("Y", startY);
		method.DropDownStyle = ComboBoxStyle.DropDownList;
		method.Items.AddRange(new object[] { "Colour", "Edge" });
		method.SelectedIndex = 0;
		AddField("Method", method);
		// Edge compares Tolerance with a sum of squared channel differences: up to 3 x 255 x 255.
		tolerance.Maximum = 195075;
		tolerance.Value = 20;
		AddField("Tolerance", tolerance);
		jump.Minimum = 1;
		jump.Value = 3;
		AddField("Jump", jump);
		AddButton("Digitize", DigitizeClick);
		bar.Controls.Add(progress);

		if(args.Length > 0)
		{
			LoadImage(args[0]);
		}
	}

	private void AddField(string name, Control field)
	{
		Label label = new Label();
		label.Text = name;
		label.AutoSize = true;
		label.Margin = new Padding(6, 7, 0, 0);
		field.Name = name;
		field.Width = 80;
		bar.Controls.Add(label);
		bar.Controls.Add(field);
	}

	private void AddButton(string name, EventHandler click)
	{
		Button button = new Button();
		button.Text = name;
		button.Name = name;
		button.Click += click;
		bar.Controls.Add(button);
	}

	private void LoadImage(string fileName)
	{
		// a 32-bit copy, since Mono's PictureBox draws no 24-bit image
		using(Image image = Image.FromFile(fileName))
		{
			m_Bitmap = new System.Drawing.Bitmap(image);
		}
		picture.Image = m_Bitmap;
		// a NumericUpDown throws on a value past its Maximum, so the start point stays on the image
		startX.Maximum = m_Bitmap.Width - 1;
		startY.Maximum = m_Bitmap.Height - 1;
		Text = "DigiTaser - " + fileName;
	}

	private void OpenClick(object sender, EventArgs e)
	{
		OpenFileDialog dialog = new OpenFileDialog();
		dialog.Filter = "Images|*.png;*.bmp;*.jpg;*.jpeg;*.gif;*.tif;*.tiff|All files|*.*";
		if(dialog.ShowDialog(this) == DialogResult.OK)
		{
			LoadImage(dialog.FileName);
		}
	}

	private void PictureClick(object sender, MouseEventArgs e)
	{
		startX.Value = e.X;
		startY.Value = e.Y;
	}

	private void DigitizeClick(object sender, EventArgs e)
	{
		if(m_Bitmap == null)
		{
			return;
		}
		Digitizer digitizer;
		if(method.SelectedIndex == 0)
		{
			digitizer = new ColorDigitizer(m_Bitmap,(int)startX.Value,(int)startY.Value);
		}
		else
		{
			digitizer = new EdgeDigitizer(m_Bitmap,(int)startX.Value,(int)startY.Value);
		}
		digitizer.Tolerance = (int)tolerance.Value;
		digitizer.Jump = (int)jump.Value;
		while(!digitizer.IsCompleted)
		{
			digitizer.ConvertPortion(50);
			// CompletionPercent can pass 100 and a ProgressBar throws above its Maximum
			progress.Value = Math.Min(digitizer.CompletionPercent, 100);
			progress.Refresh();
		}
		StringBuilder lines = new StringBuilder();
		for(int i = 0; i < digitizer.X_points.Count; i++)
		{
			lines.AppendLine(digitizer.X_points[i] + "\t" + digitizer.Y_points[i] + "\t" + digitizer.Colors[i]);
		}
		result.Text = lines.ToString();
	}
}
}
