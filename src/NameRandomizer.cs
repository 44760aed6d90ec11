/*
 * Fills the attached UIInput with the stored player name, or with a random surname from a fixed
 * list when none is stored. Static methods return a random surname, optionally one that is not
 * already in a given list.
 */
using System.Collections.Generic;
using UnityEngine;

public class NameRandomizer : MonoBehaviour
{
    private static string[] names =
    {
    "Smith",
    "Johnson",
	"Williams",
    "Brown",
    "Jones",
    "Miller",
    "Davis",
    "Garcia",
    "Rodriguez",
    "Wilson",
			"Martinezv",
    "Anderson",
    "Taylor",
    "Thomas",
    "Hernandez",
    "Moore",
    "Martin",
    "Jackson",
    "Thompson",
    "White",
    "Lopez",
    "Lee",
    "Gonzalez",
    "Harris",
    "Clark",
    "Lewis",
    "Robinson",
    "Walker",
    "Perez",
    "Hall",
    "Young",
    "Allen",
    "Sanchez",
    "Wright",
    "King",
    "Scott",
    "Green",
    "Baker",
    "Adams",
    "Nelson",
		"Hill",
    "Ramirez",
    "Campbell",
    "Mitchell",
    "Roberts",
    "Carter"
    };

    private UIInput nameField;

    /// <summary>
    /// Needs a UIInput on the same GameObject.
    /// </summary>
    void Start()
    {
        nameField = GetComponent<UIInput>();

        LocalDataController storage = ServiceProvider.GetStorage();

        if (storage.HasName())
            nameField.value = storage.GetLastName();
        else UpdateName();
    }

    public void UpdateName()
    {
        // Random.Range with int bounds excludes the upper bound, so every index of the array can
        // be picked.
        nameField.value = names[Random.Range(0, names.Length)];
    }

    public static string GetRandomName()
    {
        return names[Random.Range(0, names.Length)];
    }

    /// <summary>
    /// Draws again as long as the picked name exactly matches some entry in values; the comparison
    /// is case-sensitive.
    /// </summary>
    public static string GetRandomName(List<string> values)
    {
        string name = string.Empty;

        bool isRandomed = true;

        while(isRandomed)
        {
            isRandomed = false;

            name = names[Random.Range(0, names.Length)];

            values.ForEach(x => {  if (x == name) isRandomed = true; });
        }

        return name;
    }

}
