/*
 * Forwards each temperature point received from a board to the panel's display, moving the event
 * subscription when the board is swapped.
 */
using FirmwareInterface;
namespace Gen2Controller
{
    public class TemperatureArrayViewModel : Gen2Core.ObservableObject
    {
        ITemperatureBoard board;
        public TemperatureArrayViewModel(ITemperatureBoard board)
        {
            SetBoard(board);
        }

        public void SetBoard(ITemperatureBoard board)
        {
            // The old board is unsubscribed first so it stops updating the panel after the swap.
            if (this.board != null)
            {
                this.board.TemperaturePointReceived -= new System.EventHandler<TemperaturePoint>(board_TemperaturePointReceived);
            }
            this.board = board;
            if (board != null)
            {
                board.TemperaturePointReceived += new System.EventHandler<TemperaturePoint>(board_TemperaturePointReceived);
            }
            RaisePropertyChanged(null);
        }

        TemperatureArrayPanel panel;

        public void SetPanel(TemperatureArrayPanel panel)
        {
            this.panel = panel;
        }

        private void board_TemperaturePointReceived(object sender, TemperaturePoint e)
        {
            // Points that arrive before SetPanel is called, or while the panel has no Display, are
            // dropped.
            if (panel != null && (panel.Display != null))
            {
                panel.Display.UpdateElements(e.Temperatures);
            }
        }
    }
}
