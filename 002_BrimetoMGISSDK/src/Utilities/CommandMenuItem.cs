/*
 * Binds a Windows Forms MenuItem to an ICommand. At construction it copies the command's Enabled
 * and Checked state and a caption, then it subscribes to the command's change events to stay in
 * sync. A click runs the command, and Dispose removes the handlers.
 */
using System;
using Brimeto.MGISSDK.Utilities;
using System.Windows.Forms;

namespace Brimeto.MGISSDK.Utilities
{
    public class CommandMenuItem : MenuItem
    {
        public CommandMenuItem(ICommand command) :
            this(command.Text, command)
        { }

        public CommandMenuItem(string text, ICommand command)
        {
            this.Text = text;
            this.Command = command;
            this.Enabled = command.Enabled;
            this.Checked = command.Checked;

            // Description changes are not subscribed, so only enabled, text and checked state are
            // mirrored.
            Command.EnabledChanged += new EventHandler(OnEnabledChanged);
            Command.TextChanged += new EventHandler(OnCaptionChanged);
            Command.CheckedChanged += new EventHandler(OnCheckedChanged);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // New delegate instances still remove the handlers added earlier, because delegates
            // compare equal by target and method.
            Command.EnabledChanged -= new EventHandler(OnEnabledChanged);
            Command.TextChanged -= new EventHandler(OnCaptionChanged);
            Command.CheckedChanged -= new EventHandler(OnCheckedChanged);
        }

        public ICommand Command { get; set; }

        protected override void OnClick(System.EventArgs e)
        {
            // The command runs before the base Click handlers, so those handlers see the state
            // that Execute left.
            Command.Execute();
            base.OnClick(e);
        }

        protected void OnEnabledChanged(Object sender, EventArgs e)
        {
            this.Enabled = Command.Enabled;
        }

        protected void OnCaptionChanged(Object sender, EventArgs e)
        {
            this.Text = Command.Text;
        }

        protected void OnCheckedChanged(Object sender, EventArgs e)
        {
            this.Checked = Command.Checked;
        }
    }
}
