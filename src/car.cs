/*
 * Holds one car's shop data; the constructor stores the integers A, B and C as the floats s, t and
 * h and leaves unlocked false.
 */
using UnityEngine;

class Car
{
    public string name;
    public bool unlocked;
    public string maxUpgrades;
    public int price;
    public string description;
    public float s, t, h;
    public Car(string Name, int Price, string Description, string MU, int A, int B, int C)
    {
        price = Price;
        description = Description;
        name = Name;
        maxUpgrades = MU;
        s = A;
        t = B;
        h = C;
    }
}
