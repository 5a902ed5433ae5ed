namespace OptionManager
{
    /// <summary>
    ///  Key value pair of feature id and key details.
    /// </summary>
    public sealed class FeatureData
    {
        /// <summary>
        /// Both values stay null until code in this assembly sets them; other assemblies can only
        /// read them.
        /// </summary>
        private string id;
        private string key;

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        public string Id
        {
            get { return id; }
            internal set { id = value; }
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key
        {
            get { return key; }
            internal set { key = value; }
        }
    }
}
