/*
 * Callback receiving a web service's result as one string of data.
 */
using UnityEngine;

public delegate void ZenmevelHandleWebServiceResultDelegate( string ResultData );
