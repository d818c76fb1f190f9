/*
 * Event arguments that hand handlers one earlier value of any type.
 */
namespace ElveRo.PG5.FtpServerUserNameDialog
{
    public class EventArgsData : System.EventArgs
    {
        /// <summary>
        /// Whatever the constructor received, null included.
        /// </summary>
        public object OldValue;

        public EventArgsData(object oldValue)
        {
            OldValue = oldValue;
        }
    }
}
