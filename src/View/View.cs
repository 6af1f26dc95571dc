/*
 * Wraps a backend for the user interface. The constructor refuses a null backend, so backEnd is
 * never null after construction, and repaint has an empty body.
 */
using System;
using System.Linq;
using Informatik3.Model;

namespace Informatik3.View
{
    public class View
    {
        // instance of the backend on which the frontend may be built on
        private IBackend theBackEnd;
        //---------------------------------
        // Constructor & Invariant
        //---------------------------------

        public View(IBackend b)
        {
            // Throwing here spares later readers of backEnd from checking for null.
            if (b == null)
            {
                throw new Exception("You can only create a frontend out from a valid backend!");
            }
            else
            {
                theBackEnd = b;
            }
        }

        protected void ObjectInvariant()
        {

        }

        //---------------------------------
        // Properties
        //---------------------------------

        public IBackend backEnd
        {
            get { return theBackEnd; }
        }

        public void repaint()
        {
        }


    }
}
