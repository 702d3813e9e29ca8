using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TalsaTix.Fleet.Core.Validation
{
    /// <summary>Validation messages by field name; a field without an error reads as null. Changes raise "Item[]".</summary>
    public class ErrorDictionary : INotifyPropertyChanged
    {
        readonly Dictionary<string, string> _errors = new Dictionary<string, string>();
        public event PropertyChangedEventHandler PropertyChanged;

        public string this[string field]
        {
            get => _errors.TryGetValue(field, out var message) ? message : null;
            set
            {
                if (this[field] == value)
                    return;
                if (value == null)
                    _errors.Remove(field);
                else
                    _errors[field] = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            }
        }

        public bool HasErrors => _errors.Count > 0;
        public IEnumerable<string> Fields => _errors.Keys.ToList();

        public void Clear()
        {
            foreach (var field in Fields)
                this[field] = null;
        }
    }

    /// <summary>A validation rule: the field it guards, whether it holds, and the message when it does not.</summary>
    public readonly struct Rule
    {
        public Rule(string field, bool holds, string message) { Field = field; Holds = holds; Message = message; }
        public string Field { get; }
        public bool Holds { get; }
        public string Message { get; }
    }
}
