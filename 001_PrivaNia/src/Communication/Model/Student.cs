/*
 * Serializable id, name and name code of a student.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Student
    {
        public int id;
        public string name;
        public string name_code;
    }
}
