/*
 * Holds one key;value entry of an extended counter file with both parts trimmed; a null key or
 * value stays null.
 */
namespace CEActAnnotations
{   
    [System.Serializable()]
    public class CounterFileData
    {
        public CounterFileData(string key, string value)
        {
            this.Key = key?.Trim();
            this.Value = value?.Trim();
        }

        public CounterFileData(string key)
        {
            this.Key = key?.Trim();
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
