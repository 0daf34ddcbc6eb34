/*
 * Immutable value describing a plugin assembly: its title, an optional description and author, its
 * version and an identifying guid. These are set only through the constructors and read through
 * get-only properties.
 */
using System;

namespace TalviMex.Manager
{
    public struct AssemblyInfo
    {
        private string _Title;
        private string _Description;
        private string _Author;
        private Version _Version;
        private Guid _PublicGuid;

        /// <summary>
        /// The short form stores empty strings for the description and author rather than null.
        /// </summary>
        public AssemblyInfo(string title, Version version, Guid publicGuid)
            : this(title, string.Empty, string.Empty, version, publicGuid)
        {
        }

        public AssemblyInfo(string title, string description, string author,
            Version version, Guid publicGuid)
        {
            this._Title = title;
            this._Description = description;
            this._Author = author;
            this._Version = version;
            this._PublicGuid = publicGuid;
        }

        public string Title
        {
            get { return this._Title; }
        }

        public string Description
        {
            get { return this._Description; }
        }

        public string Author
        {
            get { return this._Author; }
        }

        public Version Version
        {
            get { return this._Version; }
        }

        public Guid PublicGuid
        {
            get { return this._PublicGuid; }
        }

        /// <summary>
        /// Joins the title, version and guid into one line. Concatenation turns a null title or
        /// version into empty text instead of throwing.
        /// </summary>
        public override string ToString()
        {
            return this._Title + " (Version: " + this._Version +
                ", Guid: " + this._PublicGuid.ToString() + ")";
        }
    }
}
