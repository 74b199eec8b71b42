/*
 * Teacher record whose is_admin and active fields are held as integers.
 */
using System;

namespace PrivaNia.Communication.Model
{
    [Serializable]
    public class Teacher
    {
        public int id;
        public string name;
        public string code;
        public string email;
        public int is_admin;
        public int active;
    }
}
