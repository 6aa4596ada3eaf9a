/*
 * Holds one queued event as a name plus a Hashtable of arguments. Init and Pack convert it to and
 * from a Hashtable with "name" and "args" keys.
 */
using System.Collections;

namespace HeadMaster.Event
{
    public class EventInfo
    {
        public string   _name; // 事件名
        public Hashtable _args; // 参数列表
        
        public EventInfo()
        {    
            _name = string.Empty;
            _args = new Hashtable();
        }
    
        /// <summary>
        /// Only the arguments are cleared, and the name is kept.
        /// </summary>
        public void Reset()
        {
            _args.Clear();
        }

        public void Init(Hashtable table)
        {
            if (table == null)
                return;

            // A key missing from the table leaves the current value as it is. An "args" value that
            // is not a Hashtable leaves _args null.
            _name = table.ContainsKey("name") ? table["name"].ToString() : _name;
            if (table.ContainsKey("args"))
            {
                _args = table["args"] as Hashtable;
            }
        }

        public Hashtable Pack()
        {
            Hashtable table = new Hashtable();

            table["name"] = _name;
            // The same argument table is stored in the result, so later changes to it show up in
            // both places.
            table["args"] = _args;

            return table;
        }
    }
}
