// Stand-in for the vendor's project database (MqCenCore.VNProject, VNDBUtils): its fields and their
// choice lists, filled in memory by the caller instead of read from the database.
using System.Collections.Generic;
using System.Linq;
using VNDBUtils;
using VNDBUtils.DataObjects;

namespace MqCenCore
{
    public class VNProject
    {
        public VNFields Fields { get; } = new VNFields();
    }
}

namespace VNDBUtils
{
    public class VNFields : List<VNField>
    {
        public VNField GetFieldByName(string name) => Find(field => field.Name == name);
    }

    public class VNField
    {
        public string Name { get; set; }
        public ChoiceList Choices { get; } = new ChoiceList();
        public ChoiceList GetChoiceList() => Choices;
    }

    public class ChoiceList : List<ChoiceValue>
    {
        // The choices whose value in the named column is the given value.
        public IEnumerable<IChoiceValue> MatchValue(string column, string value) =>
            this.Where(choice => choice.TryGetValue(column, out var text) && text == value);
    }
}

namespace VNDBUtils.DataObjects
{
    public interface IChoiceValue
    {
    }

    // A choice: its ID and its columns' values by column name.
    public class ChoiceValue : Dictionary<string, string>, IChoiceValue
    {
        public int ID { get; set; }
    }
}
