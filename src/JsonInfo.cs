/*
 * Serializable holders for a customer id and an array of product items, with item fields held as
 * strings or string arrays.
 */
using UnityEngine;

[System.Serializable]
public class userIdClass
{
    public string id_customer;
}

[System.Serializable]
public class ProductsData
{
    public ProductItem[] items;
}

[System.Serializable]
public class ProductItem
{
    public string id_order_detail;
    public string id_product;
    public string isbn;
    public string book;
    public string expiration;
    public string quantity;
    public string[] devices;
}
