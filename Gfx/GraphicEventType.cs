/*
 * String-named enum of graphic events; SIZE is not an event but the count Graphic uses to size its
 * per-event listener lists.
 */
namespace Gfx {
    public sealed class GraphicEventType : Util.CustomEnum<GraphicEventType> {
        private GraphicEventType(string name) : base(name) {}

        public static readonly GraphicEventType HIT = new GraphicEventType("Hit");
        public static readonly GraphicEventType FINISHED = new GraphicEventType("Finished");

        public static readonly GraphicEventType SIZE = new GraphicEventType("Size");
    }
}
