/*
 * An exception type with no members of its own; each constructor forwards its arguments unchanged
 * to the matching Exception constructor.
 */
using System;

namespace Weldemex.BI.UserControls
{
    public class SmException : Exception
    {
        #region Default Constructor

        public SmException() : base() 
        {

        }

        #endregion

        #region Other Constructors

        public SmException(string message) : base(message) 
        { 

        }

        /// <summary>
        /// Wraps another failure, which stays reachable through InnerException.
        /// </summary>
        public SmException(string message, Exception innerException) : base(message, innerException) 
        { 
        }


        #endregion

    }
}
