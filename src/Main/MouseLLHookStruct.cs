/*
 * Value type pairing a drawing Point with four integer fields.
 */
namespace Wellara.FeedViewer.Main
{
    using System.Drawing;

    internal struct MouseLLHookStruct
    {
        public Point Point;
        public int MouseData;
        public int Flags;
        public int Time;
        public int ExtraInfo;
    }
}
