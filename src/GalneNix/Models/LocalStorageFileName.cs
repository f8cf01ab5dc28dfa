namespace GalneNix.Models
{
    using Builder;

    using Telravio.Core.Logging;

    using System.Text.RegularExpressions;

    /// <summary>
    /// If we change the structure of our local storage, we need to adapt this struct accordingly
    /// If a new StorageKey is added, this file name has to be adjusted as well so we know
    /// where to collect the storage cache from
    /// </summary>
    public struct LocalStorageFileName
    {
        public const string FileNameDelimeter = ".";
        public const string FileNameSuffix = "json";

        private readonly string _path;

        public LocalStorageFileName(string path)
        {
            this._path = path;
        }

        /// <summary>
        /// Returns the complete file name: the path followed by the delimeter and the suffix
        /// </summary>
        public string Value
        {
            get
            {
                return _path + FileNameDelimeter + FileNameSuffix;
            }
        }

        public override string ToString()
        {
            return this.Value;
        }

        public static implicit operator string(LocalStorageFileName fileName)
        {
            return fileName.Value;
        }

        /// <summary>
        /// The conversion from a string treats the string as a complete file name, suffix included,
        /// and parses it through the builder.
        /// </summary>
        public static implicit operator LocalStorageFileName(string fileName)
        {
            var localStorageFileNameBuilder = new LocalStorageFileNameBuilder();

            return localStorageFileNameBuilder.WithCompleteFileName(fileName).Build();
        }

        public static LocalStorageFileName FromFileName(string fileName)
        {
            // The dot in the pattern is an unescaped regex wildcard, and the match is not
            // anchored. For "journey.json" the first group holds "journey".
            var regex = new Regex(string.Format("(.+).{0}", LocalStorageFileName.FileNameSuffix));
            var match = regex.Match(fileName);

            // On a failed match the error is logged and a builder default is returned instead of
            // an exception being thrown.
            if (!match.Success || match.Groups.Count <= 1)
            {
                Log.Error("Got invalid fileName to be parsed: " + fileName);
                return new LocalStorageFileNameBuilder().Build();
            }

            var path = match.Groups[1].Value;
            var localStorageFileNameBuilder = new LocalStorageFileNameBuilder();

            return localStorageFileNameBuilder.WithPath(path).Build();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is LocalStorageFileName))
            {
                return false;
            }

            // Two file names are equal when their full values match, suffix included.
            return object.Equals(((LocalStorageFileName)obj).Value, this.Value);
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }
    }
}
