/*
 * Base analytics provider that acts as a fan-out. Each virtual method passes its arguments
 * unchanged to every provider in the redirect list, in list order. Subclasses override methods to
 * send events to a real backend, and an override that does not call base skips the forwarding for
 * that event. An exception thrown by one redirected provider propagates out of the loop, so
 * providers later in the list do not receive that event.
 */
using UnityEngine;
using System.Collections.Generic;


public class Statistics2_Provider
{
    /// <summary>
    /// The reference is readonly, but entries can be added or removed at any time. With an empty
    /// list, every base method does nothing.
    /// </summary>
    public readonly List<Statistics2_Provider> redirect = new List<Statistics2_Provider>();

    public virtual void setUserData(Statistics2.UserData data)
    {

        if (redirect == null)
            return;

        // Nested providers receive the same data object, not a copy.
        foreach (var provider in redirect)
            provider.setUserData(data);
    }

    public virtual void logLevelUp(int new_level)
    {

        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logLevelUp(new_level);
    }

    public virtual void logRealMoneyPaymentCancel(string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {

        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logRealMoneyPaymentCancel(transactionId, productId, price, category, full_inapp_product, additionalArguments);
    }

    public virtual void logRealMoneyPaymentInitiated(string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logRealMoneyPaymentInitiated(transactionId, productId, price, category, full_inapp_product, additionalArguments);
    }

    public virtual void logRealMoneyPayment(string transactionId, string productId, InAppPrice price, string category, INativeProduct full_inapp_product, StatisticsParameters additionalArguments)
    {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logRealMoneyPayment(transactionId, productId, price, category, full_inapp_product, additionalArguments);
    }

    public virtual void logInnerMoneyPayment(string product_id, int product_quantity, int price_amount, string price_currency_id, string category, StatisticsParameters additionalArguments)
    {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logInnerMoneyPayment(product_id, product_quantity, price_amount, price_currency_id, category, additionalArguments);
    }

    public virtual void logFlowPoint(string category, string name)
    {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logFlowPoint(category, name);
    }

    public virtual void logTutorialStart(string tutorial_id)
    {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logTutorialStart(tutorial_id);
    }

    public virtual void logTutorialFinish(string tutorial_id, TutorialState state)
    {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logTutorialFinish(tutorial_id, state);
    }

    public virtual void logLevelWin(int level, StatisticsParameters additionalArguments)
    {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logLevelWin(level, additionalArguments);
    }

    public virtual void logLevelLose(int level, StatisticsParameters additionalArguments)
    {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logLevelLose(level, additionalArguments);
    }

    public virtual void logFirstSessionStep(int stepId, string stepName, long stepDurationMiliseconds)
    {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logFirstSessionStep(stepId, stepName, stepDurationMiliseconds);
    }

    /// <summary>
    /// The parameter bag is passed on as the same instance to each provider.
    /// </summary>
    public virtual void logEvent(string name, StatisticsParameters parameters) {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logEvent(name, parameters);
    }

    public virtual void logFirstSessionFinish(FirstSessionFinishReason reason, int lastEventId, string lastEventTitle)
    {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logFirstSessionFinish(reason, lastEventId, lastEventTitle);
    }

    public virtual void logServiceEvent(string type)
    {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logServiceEvent(type);
    }

    public virtual void logAhaMoment()
    {
        if (redirect == null)
            return;

        foreach (var provider in redirect)
            provider.logAhaMoment();
    }


}
