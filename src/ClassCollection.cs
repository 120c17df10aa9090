/*
 * Data shapes for the web-service replies and the local project store. Each Res class is an
 * envelope with status, message and error_code that ApiConnection deserializes with Newtonsoft and
 * tests against SUCCESS; the list and config replies add a data list. A project nests list_360
 * entries, each holding images and pinpoints, and list_layout entries, each holding its own
 * pinpoints. ProjectDB flattens a project into one SQLite row that keeps json_360 and json_layout
 * as plain strings. Most counts and coordinates are strings, so readers parse them themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClassCollection
{
    public ClassCollection(){}
}

[Serializable]
public class ResUpdatePassword {
    public string status;
    public string message;
    public string error_code;

    public ResUpdatePassword() {
    }
}
[Serializable]
public class ResLoginJson
{
    public string status;
    public string token;
    public string user;
    public string name;
    public string message;
    public string error_code;
    /// <summary>
    /// Permission names arrive as strings; the array stays null when the reply has no permission
    /// field.
    /// </summary>
    public string[] permission;
    public ResLoginJson() {
    }
}

[Serializable]
public class ResForgotPasswordJson
{
    public string status;
    public string email;
    public string message;
    public string error_code;

    public ResForgotPasswordJson() {
    }
}

[Serializable]
public class ResLogoutJson
{
    public string status;
    public string message;
    public string error_code;

    public ResLogoutJson() {
    }
}

[Serializable]
public class ResListProjectJson
{
    public string status;
    public string message;
    public string error_code;
    public string offset;
    public string limit;
    /// <summary>
    /// dataTotal is the only count typed as int; offset and limit are kept as strings.
    /// </summary>
    public int dataTotal;
    public List<Project> data;

    public ResListProjectJson() {
    }
}


[Serializable]
public class ResProjectDetailJson
{
    public string status;
    public string message;
    public string error_code;
    public string offset;
    public string limit;
    public int dataTotal;
    /// <summary>
    /// The detail reply also carries its project inside a list, with the same fields as
    /// ResListProjectJson.
    /// </summary>
    public List<Project> data;

    public ResProjectDetailJson() {
    }
}

[Serializable]
public class ResListGallery2D
{
    public string status;
    public string message;
    public string error_code;
    public string offset;
    public string limit;
    public int dataTotal;
    public List<Gallery2D> data;

    public ResListGallery2D() {
    }
}

[Serializable]
public class Gallery2D
{
    public string id;
    public string project_name;
    public string client_name;
    public string is_free;
    public string image;
    public string image_url;
    public string thumbnail;
    public string thumbnail_url;
    public string caption;

    public Gallery2D() {
    }
}

public class ProjectDB
{
    public ProjectDB() 
    {
    }

    /// <summary>
    /// id is the table's primary key, so the store holds one row per project id.
    /// </summary>
    [SQLite4Unity3d.PrimaryKey]
    public string id { set; get; }
    /// <summary>
    /// id_int has no counterpart in Project or in the JSON replies.
    /// </summary>
    public int id_int { set; get; }
    public string name { set; get; }
    public string description { set; get; }
    public string client_name { set; get; }
    public string is_free { set; get; }
    public string is_download { set; get; }
    public string project_date { set; get; }
    public string project_date_string { set; get; }
    public string image { set; get; }
    public string image_url { set; get; }
    public string imagethumb { set; get; }
    public string imagethumb_url { set; get; }
    public string total_360 { set; get; }
    /// <summary>
    /// json_360 and json_layout take the place of Project's list_360 and list_layout, since
    /// ProjectDB has no list fields.
    /// </summary>
    public string json_360 { set; get; }
    public string json_layout { set; get; }
}

[Serializable]
public class Project {

    public Project(){}

    public string id { set; get; }
    public string name { set; get; }
    public string description { set; get; }
    public string client_name { set; get; }
    public string is_free { set; get; }
    public string is_download { set; get; }
    public string project_date { set; get; }
    public string project_date_string { set; get; }
    public string image { set; get; }
    public string image_url { set; get; }
    public string imagethumb { set; get; }
    public string imagethumb_url { set; get; }
    public string total_360 { set; get; }
    public string json_360 { set; get; }
    /// <summary>
    /// Filled from the reply's list_360 array; each entry groups one location's images and
    /// pinpoints.
    /// </summary>
    public List<TigaEnamPuluh> list_360 { set; get; }

    public string json_layout { set; get; }
    public List<Layout> list_layout { set; get; }

}

[Serializable]
public class Layout
{
    public Layout() { }

    public string id_layout { set; get; }
    public string image { set; get; }
    public string image_url { set; get; }

    public string total_pinpoint { set; get; }
    public List<PinpoinLayout> list_pinpoint { set; get; }
}

[Serializable]
public class PinpoinLayout
{
    public PinpoinLayout() { }

    public string id_pinpoint { set; get; }
    public string id_target { set; get; }
    /// <summary>
    /// Layout pinpoints have only x and y, while Pinpoin in the 360 views also has z. Both keep
    /// their coordinates as strings.
    /// </summary>
    public string x { set; get; }
    public string y { set; get; }
}


[Serializable]
public class TigaEnamPuluh 
{
    public TigaEnamPuluh(){}

    public string id_360 { set; get; }
    public string location { set; get; }
    public string total_image { set; get; }
    public string total_pinpoint { set; get; }
    public List<Image360> list_image { set; get; }
    public List<Pinpoin> list_pinpoint { set; get; }
}

[Serializable]
public class Pinpoin
{
    public Pinpoin(){}

    public string id_pinpoint { set; get; }
    public string id_target { set; get; }
    public string target { set; get; }
    public string x { set; get; }
    public string y { set; get; }
    public string z { set; get; }
    public string description { set; get; }
}

[Serializable]
public class Image360
{
    public Image360() {}

    public string id_image { set; get; }
    public string style_name { set; get; }
    public string image { set; get; }
    public string image_url { set; get; }
    public string thumbnail { set; get; }
    public string thumbnail_url { set; get; }
    /// <summary>
    /// is_default is a string flag rather than a bool, like is_free and is_download on Project.
    /// </summary>
    public string is_default { set; get; }
}

/// <summary>
/// Not marked Serializable, unlike the reply classes. It holds the same user, name and token values
/// that a login reply carries.
/// </summary>
public class User
{
    public User(){}

    public string user { set; get; }

    public string name { set; get; }

    public string token { set; get; }
}

[Serializable]
public class ResConfig
{
    public string status;
    public string message;
    public string error_code;
    public List<Config> data;

    public ResConfig() {
    }
}

[Serializable]
public class Config
{
    public string id;
    public string config_name;
    public string config_value;

    public Config() {
    }
}

[Serializable]
public class ResNews
{
    public string status;
    public string message;
    public string error_code;
    public List<News> data;

    public ResNews() {
    }
}

[Serializable]
public class News
{
    public string id;
    public string title;
    public string article;
    public string date_post;
    public string date_post_string;
    public string image;
    public string image_url;
    public string imagethumb;
    public string imagethumb_url;

    public News() {
    }
}
