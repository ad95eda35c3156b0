/*
 * Lays out one window: a top-docked row of inputs and four buttons, each wired to one RESTcalls
 * call, over a read-only box that fills the rest. The box shows the string the last call returned,
 * with each "<br>" turned into a line break.
 */
using System;
using System.Windows.Forms;

namespace DemoRESTwinformsapp
{
  /// <summary>
  /// The main window: the URL, Authorization header and number of points for the calls, a button
  /// for each RESTcalls call, and a box that shows what the call returned.
  /// </summary>
  class MainForm : Form
  {
    private readonly RESTcalls restCalls = new RESTcalls();
    private readonly TextBox urlBox = new TextBox { Text = "http://localhost:8080/Flow", Width = 300 };
    private readonly TextBox authBox = new TextBox { Width = 150 };
    /// <summary>
    /// NumericUpDown's default Minimum of 0 applies, so the count runs from 0 to 100000. Value is a
    /// decimal and is cast to int where it is passed on.
    /// </summary>
    private readonly NumericUpDown pointsBox = new NumericUpDown { Maximum = 100000, Value = 5, Width = 70 };
    private readonly TextBox resultBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };

    public MainForm()
    {
      Text = "Demo REST client";
      Width = 900;
      Height = 500;

      FlowLayoutPanel inputs = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
      inputs.Controls.Add(new Label { Text = "URL", AutoSize = true });
      inputs.Controls.Add(urlBox);
      inputs.Controls.Add(new Label { Text = "Authorization", AutoSize = true });
      inputs.Controls.Add(authBox);
      inputs.Controls.Add(new Label { Text = "Points", AutoSize = true });
      inputs.Controls.Add(pointsBox);
      // Each lambda reads the boxes when its button is clicked, so edits made after the window
      // opens are used.
      addButton(inputs, "Get", () => restCalls.returnResult(urlBox.Text, authBox.Text));
      addButton(inputs, "Post", () => restCalls.postURL(urlBox.Text, authBox.Text));
      addButton(inputs, "Set raw data", () => restCalls.setRawData(urlBox.Text, (int)pointsBox.Value, authBox.Text, null));
      addButton(inputs, "Get result data", () => restCalls.returnResultData(urlBox.Text, authBox.Text));

      // Docking is laid out from the last-added control back, so adding the Fill box before the
      // Top panel lets the panel take its strip first and the box fill what remains.
      Controls.Add(resultBox);
      Controls.Add(inputs);
    }

    private void addButton(Control parent, string text, Func<string> call)
    {
      Button button = new Button { Text = text, AutoSize = true };
      // The call runs on the UI thread inside the click handler, so the window does not respond
      // until it returns.
      button.Click += (sender, e) => resultBox.Text = call().Replace("<br>", Environment.NewLine);
      parent.Controls.Add(button);
    }
  }
}
