/*
 * Declares a view that can be asked to redraw itself.
 */
namespace Informatik3.View
{
    interface IView
    {
        void repaint();
    }
}
