using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using CocosSharp;

namespace WelmeZo
{
    /// <summary>
    /// Persists GlobalVariables.AppUsers with BinaryFormatter to user.bin, and keeps a second copy
    /// in userTemp.bin that Read falls back to.
    /// </summary>
    public static class Data
    {
        static string UserFileName = "user.bin";
        static string TempFileSave = "userTemp.bin";

        //Write the user to the file where i saved it by serialize
        public static void Write()
        {
            BinaryFormatter bf = new BinaryFormatter();
            var dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            var pathRealOne = Path.Combine(dir, UserFileName);
            var userTempSave = Path.Combine(dir, TempFileSave);
            bool success = false;
            //save temporary first
            using (FileStream file = new FileStream(userTempSave, FileMode.Create, FileAccess.Write))
            {
                try {
                       
                    bf.Serialize(file, GlobalVariables.AppUsers);
                    success = true;

                }
                catch (Exception e)
                {
                    Console.WriteLine(e);

                }
                    
                finally
                {

                    file.Close();      // When the code that you put within the try block finishes or the code within the try block generates an exception, the code within the finally block — called a finally block — will unconditionally execute.
                    Console.WriteLine("Serialization succes: "+success);
                    if (success)
                    {
                        // FileMode.Create truncates user.bin. If this serialize then fails, the
                        // real file is left partial, but userTemp.bin already holds the same list.
                        using (FileStream realFile = new FileStream(pathRealOne, FileMode.Create, FileAccess.Write))
                        {
                            bool success2 = false; 
                            try
                            {
                                bf.Serialize(realFile, GlobalVariables.AppUsers);
                                success2= true;

                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e);

                            }
                            finally
                            {
                                realFile.Close();
                                Console.WriteLine("Real succes"+success2);
                            }

                        }

                    }
                }

            }

        }

        //Read the data from serialized file 
        public static List<Player> Read()
        {
            var dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            //extract the path to file with UserFileName files name
            var pathRealOne = Path.Combine(dir, UserFileName);
            var BackupPathRealOne = Path.Combine(dir, TempFileSave);
            //create binaryformtter
            BinaryFormatter bf = new BinaryFormatter();
            List<Player> users = new List<Player>();
            bool error = false;
            //check whether the specified file exists in diskettes
            if (File.Exists(pathRealOne))
            {
                Console.WriteLine("subor existuje");

                //lets read the file, to read it we need to convert it to file stream
                FileStream file = new FileStream(pathRealOne, FileMode.OpenOrCreate);
                Console.WriteLine(file.Length);
                // A zero-length file is not deserialized. The list stays empty, which sends the
                // read on to the backup.
                if (file.Length != 0)
                {
                    Console.WriteLine("nacitavam  " + file.Length);
                    //read the file through binaryformatter and typecast it into the list after passing the file stream
                    {
                        try
                        {
                            users = (List<Player>)bf.Deserialize(file);
                            Console.WriteLine(users.Count+" Player count");
                        }
                        catch (Exception e)
                        {
                            error = true;
                            Console.WriteLine(e);
                        }

                    }

                }
                file.Close();
                //close the file stream -- This is realy important

            }

            // The backup is read when user.bin is missing, empty or unreadable, or when it held an
            // empty list. So a saved empty list is also replaced by the backup's contents.
            if (error || users == null || (users != null && users.Count == 0))
            {
                if (File.Exists(BackupPathRealOne))
                {
                    FileStream file = new FileStream(BackupPathRealOne, FileMode.OpenOrCreate);
                    Console.WriteLine("backup exists with length: "+file.Length);
                    if (file.Length != 0)
                    {
                        Console.WriteLine("nacitavam backup  " + file.Length);
                        //read the file through binaryformatter and typecast it into the list after passing the file stream
                        {
                            try
                            {
                                users = (List<Player>)bf.Deserialize(file);
                                Console.WriteLine(users.Count + " Player count after backup");

                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e);
                            }

                        }

                    }
                    file.Close();
                }
 
            }

            return users;
        }

    }

}
