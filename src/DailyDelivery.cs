/*
 * Subclass of BaseDelibery that adds only an empty public constructor.
 */
using UnityEngine;

public class DailyDelivery : BaseDelibery
{
    public DailyDelivery()
    {

    }
}
