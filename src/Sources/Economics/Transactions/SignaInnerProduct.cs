/*
 * Concrete serializable UnityEvent subclass whose listeners receive an InnerProduct argument.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Sources.Economics.Transactions
{
    [Serializable]
    public class SignaInnerProduct: UnityEvent<InnerProduct>
    {
        
    }
}
