/*
 * Task record: id, owning activity id, integer phase and title.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Task
    {
        public int id;
        public int activity_id;
        public int phase;
        public string title;           
    }
}
