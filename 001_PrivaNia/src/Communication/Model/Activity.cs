/*
 * Serializable activity record: ids, code, text sections with their label strings, due date and
 * teacher name as strings, a PDF link, and has_tasks and has_indicators held as integers. Unity's
 * serializer reads and writes these public fields, so renaming one changes the serialized data.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Activity
    {
        public int id;
        public string title;
        public int teacher_id;
        public string code;
        public string target;
        public string mission;
        public string before_start;
        public string characters_definition;
        public string remember;
        public string teacher_name_label;
        public string teacher_name;
        public string due_date_label;
        public string due_date;
        public string target_label;
        public string mission_label;
        public string before_start_label;
        public string characters_definition_label;
        public string remember_label;
        public int has_tasks;
        public int has_indicators;
        public string pdf_url;
    }
}
