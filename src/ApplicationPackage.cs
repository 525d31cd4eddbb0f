/*
 * Holds the identifiers and link that describe one external app on each platform.
 */
using UnityEngine;


public class ApplicationPackage
{
    public string iosSchema;
    public string androidPackage;
    public string iosAppStoreId;
    public string fbLink;
}
