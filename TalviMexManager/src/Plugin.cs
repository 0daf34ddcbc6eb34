using System;
using System.Collections.Generic;

namespace TalviMex.Manager
{
	/// <summary>
	/// Plugin interface.
	/// </summary>
	public interface IPlugin : IDisposable
	{
		/// <summary>
		/// Gets array of dependent plugins/programs to be checked by application prior to Apply().
		/// </summary>
		AssemblyInfo[] Dependences { get; }

		/// <summary>
		/// Provides initialization routines for the plugin.
		/// </summary>
		void Initialize();
	}

    /// <summary>
    /// Interface to be implemented along with IPlugin by plugins that need to handle reduction of expression parts
    /// </summary>
    public interface IPluginHandleEvaluation : IPlugin
    {
        /// <summary>
        /// List of terms to be handled by plugin.
        /// </summary>
        /// <remarks>
        /// Should be having names of the terms or special pattern {0,n} to include into array terms of specified kind
        /// For example:
        /// {0,1} - all operands
        /// {0,2} - all operations
        /// {0,3} - all functions
        /// {0,4} - all brackets
        /// </remarks>
        TermInfo[] TermsHandled { get; }
    }
}
