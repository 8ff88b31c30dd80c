/*
 * Payload of OnChange input events: a click flag and millionSec.
 */
namespace ETModel
{
    public class InputBuffer
    {
		public bool isClicked;
		public int millionSec;
    }
}
