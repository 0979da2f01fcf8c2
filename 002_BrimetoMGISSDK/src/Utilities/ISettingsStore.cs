namespace Brimeto.MGISSDK.Utilities
{
	/// <summary>
	/// Defines methods to store and retrieve keyed data.
	/// </summary>
    public interface ISettingsStore
    {
        /// <summary>
        /// Sets up default setting keys and values
        /// </summary>
		void SetDefaults(object[] keys, object[] values);

		/// <summary>
		/// Save value with a key.
		/// </summary>
		/// <param name="name">Commonly define as Section/KeyName.</param>
		/// <param name="value">integer value</param>
		void Save(string name, int value);

		/// <summary>
		/// Save value with a key.
		/// </summary>
		/// <param name="name">Commonly define as Section/KeyName.</param>
		/// <param name="value">string value</param>
		void Save(string name, string value);

		/// <summary>
		/// Save value with a key.
		/// </summary>
		/// <param name="name">Commonly define as Section/KeyName.</param>
		/// <param name="value">boolean value</param>
		void Save(string name, bool value);

		/// <summary>
		/// Retrieves a integer with the specified name.
		/// </summary>
		/// <param name="name">Commonly define as Section/KeyName.</param>
		/// <param name="defaultValue">Value to return if named value was not found.</param>
		int Load(string name, int defaultValue);

		/// <summary>
		/// Retrieves a string name
		/// </summary>
		/// <param name="name">Commonly define as Section/KeyName.</param>
		/// <param name="defaultValue">Value to return if named value was not found.</param>
		string Load(string name, string defaultValue);

        /// <summary>
        /// Retrieves a boolean name
        /// </summary>
        /// <param name="name">Commonly define as Section/KeyName.</param>
        /// <param name="defaultValue">Value to return if named value was not found.</param>
        bool Load(string name, bool defaultValue);
    }
}
