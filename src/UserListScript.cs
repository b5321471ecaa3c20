/*
 * Holds a row prefab and user collections but does nothing at start or on any frame, so it builds
 * no list.
 */
using Npgsql;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UserListScript : MonoBehaviour
{
    [SerializeField] GameObject prefab;
    string list;
    private User[] user1;

    List<User> users = new List<User>();

    async void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
