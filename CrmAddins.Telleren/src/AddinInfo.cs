using System.Collections.Generic;

namespace CrmAddins.Telleren
{
    // One add-in class in the bench's settings: its configured instances and the one used last.
    internal class AddinInfo
    {
        public List<InstanceInfo> Instances { get; set; } = new List<InstanceInfo>();

        public string LastInstanceId { get; set; }

        public InstanceInfo this[string id]
        {
            get
            {
                var instance = Instances.Find(i => i.Id == id);
                if (instance == null)
                {
                    Instances.Add(instance = new InstanceInfo { Id = id });
                }

                return instance;
            }
        }
    }
}
