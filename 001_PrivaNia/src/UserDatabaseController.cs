using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps all accounts in one JSON file under persistentDataPath, and each save rewrites the whole
/// file. A credential is the name, '-', then the code padded to four digits, e.g. "Ana-0003".
/// </summary>
public class UserDatabaseController
{
    [Serializable]
    public class UserList
    {
        public List<User> users;
    }

    [Serializable]
    public class User
    {
        public string name;
        public int code;
    }

    private string databaseFilePath;
    private string databaseFileName = "users.dat";
    private UserList userList;
    private char userNameSeparator = '-';
    /// <summary>
    /// Codes run from 0 to 9999, so one name can hold at most 10000 accounts.
    /// </summary>
    private int highestAvailableCode = 9999;
    /// <summary>
    /// The pad width of the code in a credential; UserExists rejects a code of any other length.
    /// </summary>
    private int codeSize = 4;

    public UserDatabaseController()
    {
        databaseFilePath = Application.persistentDataPath + "/" + databaseFileName;

        // A missing file, or JSON without a users list, is replaced by an empty list and written
        // to disk at once.
        if ( !LoadUserList(out userList) )
        {
            // Create user file with an empty list
            userList = new UserList(); 
            userList.users = new List<User>();
            SaveUserList(userList);
        }
    }

    /// <summary>
    /// The first account for a name gets code 0, and later ones get the highest code plus one.
    /// Returns false with newCode -1 and a null credential when no code is left.
    /// </summary>
    public bool CreateUser(string name, out int newCode, out string credential)
    {
        newCode = -1;
        credential = null;

        User newUser;

        // Verify if user name exists
        if ( UserNameExists(name) )
        {
            // Username exists, find available number
            int code;
            bool foundAvailableCode = FindAvailableCode(name, out code);

            if (!foundAvailableCode)
                return false;

            newUser = new User();
            newUser.name = name;
            newUser.code = code;
        }
        else
        {
            // Username completely available, create user
            newUser = new User();
            newUser.name = name;
            newUser.code = 0;
        }

        newCode = newUser.code;
        // Example: name "Ana", code 12 gives "Ana-0012".
        credential = newUser.name + userNameSeparator + newUser.code.ToString().PadLeft(codeSize, '0');

        // Add user to the database
        userList.users.Add(newUser);
        SaveUserList(userList);

        return true;
    }

    /// <summary>
    /// A name containing '-' splits into more than two parts, so its credentials never match.
    /// </summary>
    public bool UserExists(string credential, out string name)
    {
        int code;
        name = null;

        // Validate readable userName
        if (string.IsNullOrEmpty(credential))
            return false;

        // Validate user database
        if ( userList == null || userList.users == null )
            return false;

        // Separate userName-Code
        string[] credentialParts = credential.Split(userNameSeparator);

        // Validate split durability
        if ( credentialParts == null || credentialParts.Length != 2 )
            return false;

        // name is set before the code checks, so it can be non-null when false is returned.
        name = credentialParts[0];

        // Validate code size
        if ( credentialParts[1].Length != codeSize )
            return false;

        // Validate code is a number
        if( ! int.TryParse(credentialParts[1], out code) )
            return false;
        
        User foundUser = userList.users.Find( (User user) => { 
            return user.name == credentialParts[0] && user.code == code; } 
        );

        if ( foundUser == null )
            return false;

        return true;
    }

    private bool UserNameExists(string name)
    {
        if ( string.IsNullOrEmpty(name) )
            return false;

        // Verify user database
        if ( userList == null || userList.users == null )
            return false;

        User foundUser = userList.users.Find( (User user) => { return user.name == name; } );

        if ( foundUser == null )
            return false;

        return true;
    }

    /// <summary>
    /// Only reached after UserNameExists is true, so the same-name list is expected to be
    /// non-empty.
    /// </summary>
    private bool FindAvailableCode(string name, out int code)
    {
        code = -1;

        // Validate username
        if ( string.IsNullOrEmpty(name) )
            return false;

        // Verify user database
        if ( userList == null || userList.users == null )
            return false;

        // Find user list with same name
        List<User> usersWithSameName = userList.users.FindAll( (User user) => { 
            return user.name == name; 
        });

        if ( usersWithSameName == null || usersWithSameName.Count == 0 )
            return false;


        // Find the highest code
        int highestCode = 0;

        // Find highest code
        for (int i = 0; i < usersWithSameName.Count; i++)
        {
            if ( usersWithSameName[i].code > highestCode )
                highestCode = usersWithSameName[i].code;
        }

        // Example: existing codes 0 and 7 give 8. Gaps below the highest code are never reused.
        highestCode++;

        // Verify highest code availability
        if ( highestCode > highestAvailableCode )
            return false;

        code = highestCode;
        return true;
    }

    private void SaveUserList(UserList userList)
    {
        // JsonUtility only writes public fields of [Serializable] types, which is why User and
        // UserList are marked.
        File.WriteAllText(databaseFilePath, JsonUtility.ToJson(userList));
    }

    private bool LoadUserList(out UserList userList)
    {
        userList = null;

        if ( ! File.Exists(databaseFilePath) )
            return false;

        userList = JsonUtility.FromJson<UserList>( File.ReadAllText(databaseFilePath) );

        if ( userList == null || userList.users == null )
            return false;

        return true;
    }
}
