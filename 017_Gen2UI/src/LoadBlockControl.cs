/*
 * Draws one repeat of a load block as a grey-bordered box holding a bold block name, the repeat
 * text and a row of small mix swatches, and forwards a double click to the scheduler's edit
 * command. The box is built once in the constructor, and UpdateBlockProperties refills its texts
 * and swatches from the block. UpdateBlockProperties is run again to show later changes to the
 * block.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Gen2StemCell;

namespace Gen2UI
{
    /// <summary>
    /// Shows one repeat of a load block: its name, repeat and the mixes of its chambers. A
    /// double click on the first repeat opens the block editor.
    /// </summary>
    public class LoadBlockControl : Border
    {
        private readonly StemCellSchedulerControl scheduler;
        private readonly TextBlock nameText = new TextBlock() { FontWeight = FontWeights.Bold, Margin = new Thickness(4, 2, 4, 0) };
        private readonly TextBlock repeatText = new TextBlock() { Margin = new Thickness(4, 0, 4, 2) };
        private readonly StackPanel mixPanel = new StackPanel() { Orientation = Orientation.Horizontal };

        public LoadBlockControl(StemCellSchedulerControl scheduler, LoadBlockInstance instance)
        {
            this.scheduler = scheduler;
            // BlockInstance must be set before UpdateBlockProperties runs, because Block reads the
            // parent block through it.
            BlockInstance = instance;
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            Background = Brushes.WhiteSmoke;
            StackPanel panel = new StackPanel();
            panel.Children.Add(nameText);
            panel.Children.Add(repeatText);
            panel.Children.Add(mixPanel);
            Child = panel;
            UpdateBlockProperties();
        }

        public LoadBlockInstance BlockInstance { get; private set; }

        public LoadBlock Block
        {
            get { return BlockInstance.ParentBlock; }
        }

        /// <summary>
        /// The first repeat stands for the block; the others follow it.
        /// </summary>
        public bool IsParentBlock
        {
            get { return BlockInstance.Repeat == 0; }
        }

        public void UpdateBlockProperties()
        {
            nameText.Text = Block.Name;
            repeatText.Text = BlockInstance.RepeatRatio;
            // Clears the old swatches first so a repeated update replaces the row instead of
            // adding to it; a block with no mixes leaves the row empty.
            mixPanel.Children.Clear();
            foreach (LoadBlockReagentMix mix in Block.Mixes)
            {
                mixPanel.Children.Add(new ReagentMixControl() { Mix = mix.Mix, Medium = Block.Medium, Width = 12, Height = 12, Margin = new Thickness(1) });
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // ClickCount 2 marks the second press of a double click; the control itself is the
            // command parameter, so CanExecute can decide for each repeat separately.
            if (e.ClickCount == 2 && scheduler.EditBlockCommand.CanExecute(this))
                scheduler.EditBlockCommand.Execute(this);
        }
    }
}
