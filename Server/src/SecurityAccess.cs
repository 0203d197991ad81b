/*
 * Keeps one user name and password per UserType in the Security table, using the enum value as the
 * row index. LoggingServer passwords are stored as a SHA-1 digest written out as a 20-character
 * string. Other types get a reversible encoding with random filler bytes, which GetPassword
 * decodes. UpdateUserNamePassword encodes the new password through GetPasswordToStore, compares it
 * with the row and calls UpdateData only when something differs. The getters read the same rows
 * and return an empty string on any failure.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Data.OleDb;


namespace Ixdalin.Praesideo.LoggingApplication.Server
{
    /// <summary>
    /// SecurityAccess object stores user name and password and provides necessary methods to access and save new user name
    /// and password.
    /// </summary>
    class SecurityAccess : DataAccess
    {
        /// <summary>
        /// List of columns that makes a data row in securityTable. 
        /// </summary>
        ColumnInformation[] columns = new ColumnInformation[]
		{
			new ColumnInformation("User Name", OleDbType.VarWChar, 32, false, true),
			new ColumnInformation("Password", OleDbType.VarWChar, 128, false, true),
			new ColumnInformation("ID", OleDbType.Integer, 4, true, false)
		};

        /// <summary>
        /// Security Coloumns
        /// </summary>
        public enum SecurityColumns
        {
            /// <summary>
            /// Values are positions in a row's ItemArray and must follow the order of columns.
            /// </summary>
            UserName = 0,
            Password
        }

        /// <summary>
        /// Constructor method for the SecurityAccess
        /// </summary>
        public SecurityAccess(string dataSource)
        {
            // 1. Assign the table name
            this.tableName = "Security";
            try
            {
                // 2. try to initialize the data source.
                Initialize(dataSource, columns);
            }
            catch (Exception ex)
            {
                // A failed initialization is only logged and the object is still constructed, so
                // later reads of the table may fail.
                ServerApplication.getInstance().Log(String.Format("Failed to initialize the security. {0}", ex.ToString()));
                return;
            }
        }

        /// <summary>
        /// Hashing the password.
        /// </summary>
        public string HashPassword(UserType userType, string password)
        {
            string returnHash;
            // Each char is cast to a byte, keeping only its low 8 bits, so the digest covers one
            // byte per character.
            byte[] pass = new byte[password.Length];
            char[] passChar = password.ToCharArray();
            for (int i = 0; i < passChar.Length; i++)
            {
                pass[i] = (byte)passChar[i];
            }
            SHA1 sha1 = new SHA1CryptoServiceProvider();
            byte[] passHash = sha1.ComputeHash(pass);
            returnHash = "";
            // Each of the 20 digest bytes becomes one char of value 0 to 255, giving a
            // 20-character string rather than hex.
            for (int i = 0; i < passHash.Length; i++)
            {
                returnHash += (char)passHash[i];
            }
            return returnHash;
        }

        public bool UpdateUserNamePassword(UserType userType, string userName, string password)
        {
            bool newPassword = false;
            // The row index is the UserType value, so a row for this type must already exist;
            // there is no try block here, so a missing row throws to the caller.
            object[] item = dataSet.Tables[tableName].Rows[(int)userType].ItemArray;
            string dsUserName = (string)item[(int)SecurityColumns.UserName];
            string dsPassword = (string)item[(int)SecurityColumns.Password];
            string passToSave = GetPasswordToStore(userType, password);

            // For types other than LoggingServer the stored form carries random bytes, so
            // passToSave rarely equals the old value and this branch usually saves even when the
            // password is unchanged.
            if (!dsUserName.Equals(userName) || !dsPassword.Equals(passToSave))
            {
                item[(int)SecurityColumns.UserName] = userName;
                item[(int)SecurityColumns.Password] = passToSave;
                dataSet.Tables[tableName].Rows[(int)userType].ItemArray = item;
                UpdateData();
                newPassword = true;
            }

            return newPassword;
        }

        public string GetUserName(UserType userType)
        {
            try
            {
                return (string)dataSet.Tables[tableName].Rows[(int)userType].ItemArray[(int)SecurityColumns.UserName];
            }
            catch
            {
                return String.Empty;
            }
        }

        public string GetPasswordHash(UserType userType)
        {
            try
            {
                string retValue;
                // LoggingServer rows already hold the digest. Other types are decoded first and
                // then hashed, so a type other than NetworkController hashes the empty string that
                // GetPassword returns.
                if (userType == UserType.LoggingServer)
                {
                    retValue = (string)dataSet.Tables[tableName].Rows[(int)userType].ItemArray[(int)SecurityColumns.Password];
                }
                else
                {
                    retValue = HashPassword(userType, GetPassword(userType));
                }
                return retValue;
            }
            catch
            {
                return String.Empty;
            }
        }

        public string GetPassword(UserType userType)
        {
            try
            {
                string retValue = String.Empty;
                if (userType == UserType.NetworkController)
                {
                    string storedPassword = (string)dataSet.Tables[tableName].Rows[(int)userType].ItemArray[(int)SecurityColumns.Password];
                    byte[] storedBytes = new byte[storedPassword.Length];
                    // Half the stored length, since GetPasswordToStore writes two bytes per
                    // character.
                    byte[] pass = new byte[storedBytes.Length / 2];
                    char[] passChar = storedPassword.ToCharArray();
                    for (int i = 0; i < passChar.Length; i++)
                    {
                        storedBytes[i] = (byte)passChar[i];
                    }
                    // Only even positions carry data and odd ones are ignored. Example: stored
                    // chars 130,x,131,y give (130+0)/2=65 'A' and (131+1)/2=66 'B'.
                    for (int i = 0; i < storedBytes.Length; i++)
                    {
                        if (i % 2 == 0)
                        {
                            pass[i / 2] = (byte)((storedBytes[i] + i / 2) / 2);
                        }
                    }
                    retValue = "";
                    for (int i = 0; i < pass.Length; i++)
                    {
                        retValue += (char)pass[i];
                    }
                }
                return retValue;
            }
            catch
            {
                return String.Empty;
            }
        }

        private string GetPasswordToStore(UserType userType, string password)
        {
            string returnHash;
            byte[] pass = new byte[password.Length];
            char[] passChar = password.ToCharArray();
            for (int i = 0; i < passChar.Length; i++)
            {
                pass[i] = (byte)passChar[i];
            }

            if (userType == UserType.LoggingServer)
            {
                returnHash = HashPassword(userType, password);

                // The digest uses the same byte conversion as HashPassword, so the stored value
                // equals what HashPassword returns for the same password.
                SHA1 sha1 = new SHA1CryptoServiceProvider();
                byte[] passHash = sha1.ComputeHash(pass);
                returnHash = "";
                for (int i = 0; i < passHash.Length; i++)
                {
                    returnHash += (char)passHash[i];
                }
            }
            else
            {
                // generate a fake hash
                byte[] tempPasshash = new byte[pass.Length * 2];
                Random rand = new Random();
                for (int i = 0; i < pass.Length; i++)
                {
                    // Byte 2i holds 2c-i, which GetPassword undoes with (b+i)/2. The round trip
                    // holds while 2c-i stays within 0..255; beyond that the byte cast wraps and
                    // decoding yields a different char.
                    tempPasshash[i * 2] = (byte)(2 * pass[i] - i);
                    // Next(0, 255) yields 0 to 254; this filler byte is skipped on decoding.
                    tempPasshash[i * 2 + 1] = (byte)(rand.Next(0, 255));
                }

                returnHash = "";
                for (int i = 0; i < tempPasshash.Length; i++)
                {
                    returnHash += (char)tempPasshash[i];
                }
            }
            return returnHash;
        }
    }
}
