/*
 * Describes an executable command whose text, description, checked and enabled state each pair
 * with a change event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Brimeto.MGISSDK.Utilities
{
    public interface ICommand
    {
        event EventHandler TextChanged;
        event EventHandler DescriptionChanged;
        event EventHandler CheckedChanged;
        event EventHandler EnabledChanged;

        string Key { get; }

        string Text { get; set; }
        string Description { get; set; }
        bool Checked { get; set; }
        bool Enabled { get; set; }

		/// <summary>
		/// Children are ICommand too, so commands can nest into a tree.
		/// </summary>
		List<ICommand> Children { get; set; }

        Image GetImage();
        Image GetImage(Size size);

        void UpdateState();
        void Execute();
    }
}
