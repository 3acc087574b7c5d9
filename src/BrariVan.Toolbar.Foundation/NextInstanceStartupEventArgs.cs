/*
 * Describes a startup handed to an already running instance: its arguments and whether to bring it
 * to the foreground, which defaults to true. Args is never null, because a null argument array
 * becomes an empty one. ToString gives, for example, 'BringToForeground: True, Args: [a, b]'.
 */
namespace BrariVan.Toolbar.Foundation
{
    public class NextInstanceStartupEventArgs
    {
        public bool BringToForeground { get; set; }

        public string[] Args { get; private set; }

        public NextInstanceStartupEventArgs(string[] args, bool bringToFront = true)
        {
            if (args == null)
            {
                args = new string[0];
            }

            Args = args;
            BringToForeground = bringToFront;
        }

        public override string ToString()
        {
            return string.Format("BringToForeground: {0}, Args: [{1}]", this.BringToForeground, string.Join(", ", this.Args));
        }
    }
}
