using System.Collections;
using System.Collections.Generic;
using SQLite4Unity3d;
using System.IO;
using UnityEngine;
using System.Linq;

public class DataService
{
    private SQLiteConnection _connection;

    public DataService(string DatabaseName)
    {
        #if UNITY_EDITOR
        var dbPath = string.Format(@"Assets/StreamingAssets/{0}", DatabaseName);
        #else

        var dbPath = string.Format(@"{0}/{1}", Application.persistentDataPath, DatabaseName);
        if (!File.Exists(dbPath))
        {
            Debug.Log("Database not in Persistent path");
            // If the path doesn't exist, copy it from the StreamingAssets Folder to the created Path
            WWW loadDB = new WWW("jar:file://" + Application.dataPath + "!/assets/" + DatabaseName);
            while (!loadDB.isDone); // CAREFUL here, for safety reasons you shouldn't let this while loop unattended, place a timer and error check
            // then save to Application.persistentDataPath
            File.WriteAllBytes(dbPath, loadDB.bytes);
            Debug.Log("Database written");

        }

        #endif

        var filepath = dbPath;

        _connection = new SQLiteConnection(filepath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
    }

    // User
    public IEnumerable<User> GetUser()
    {
        return _connection.Table<User>();
    }

    public void DeleteUser()
    {
        _connection.DeleteAll<User>();
    }

    public User CreateUser(string user, string name, string token)
    {
        var u = new User()
        {
            user = user,
            name = name,
            token = token
        };

        _connection.Insert(u);
        return u;
    }

    // Project

    public IEnumerable<ProjectDB> GetProject()
    {
        return _connection.Table<ProjectDB>().OrderByDescending(x => x.id_int);
    }

    public void CreateProject(IEnumerable<ProjectDB> projectList)
    {
        _connection.InsertAll(projectList);
    }

    public void EditProjectImageCover(ProjectDB project)
    {
            _connection.Update(project);
    }

    public ProjectDB GetProjectWithSpesificId(string id)
    {
        return _connection.Table<ProjectDB>().Where(x => x.id == id).FirstOrDefault();
    }

    public IEnumerable<ProjectDB> GetProjectFreeOrNot(string isFree)
    {
        return _connection.Table<ProjectDB>().Where(x => x.is_free == isFree);
    }

    public void DeleteProjectCurrentLogin(IEnumerable<ProjectDB> IEnumProject)
    {
        if (IEnumProject == null)
        {
            return;
        }

        foreach (var project in IEnumProject.ToList())
        {
            _connection.Delete(project);
        }
    }

    public void DeleteProject()
    {
        _connection.DeleteAll<ProjectDB>();
    }

    public void DeleteSpesificProject(ProjectDB projectDB)
    {
        _connection.Delete(projectDB);
    }
}
