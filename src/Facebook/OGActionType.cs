/*
 * Provides three fixed action type values, each wrapping a string that ToString returns; the
 * private field can only be set inside the class.
 */
namespace Facebook
{
    public class OGActionType
    {
        private string actionTypeValue;

        public static readonly OGActionType Send = new OGActionType { actionTypeValue = "send" };
        public static readonly OGActionType AskFor = new OGActionType { actionTypeValue = "askfor" };
        public static readonly OGActionType Turn = new OGActionType { actionTypeValue = "turn" };

        public override string ToString()
        {
            return this.actionTypeValue;
        }
    }
}
