/*
 * Serializable plain record of store product data, shared by the store managers and their
 * listeners.
 */
using System;

[Serializable]
public class ProductInfo
{
	public string productId;
	public string title;
	public string price;
	public string description;
	public string currencyCode;
	public string formattedPrice;
	public string countryCode;
	public bool isFree;
}
