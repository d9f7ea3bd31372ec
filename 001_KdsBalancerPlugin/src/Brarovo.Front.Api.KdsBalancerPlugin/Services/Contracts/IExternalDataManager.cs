/*
 * Reads and writes data attached to kitchen orders and sends kitchen order notifications. Most
 * operations come as a generic overload, whose type needs a parameterless constructor, and a raw
 * string overload. Each Send has a Try form that returns bool. The Get methods and IsSkipCar take
 * a callingMethod marked CallerMemberName, which the compiler fills with the caller's name when it
 * is omitted. The Get methods also take an ExternalDataType that defaults to Data. GetDateShown
 * defaults internalOnly to true, while the other readers default it to false.
 */
using System;
using System.Runtime.CompilerServices;
using Brarovo.Front.Api.Data.Kitchen;
using Brarovo.Front.Api.KdsBalancerPlugin.Models.Enums;

namespace Brarovo.Front.Api.KdsBalancerPlugin.Services.Contracts;

public interface IExternalDataManager
{
    void AddOrUpdateKitchenOrderState<TData>(IKitchenOrder kitchenOrder, TData data) where TData : new();

    void AddOrUpdateKitchenOrderState(IKitchenOrder kitchenOrder, string data);

    void SaveKitchenOrderData<TData>(IKitchenOrder kitchenOrder, TData data) where TData : new();

    void SaveKitchenOrderData(IKitchenOrder kitchenOrder, string data);

    void SendKitchenOrderNotification(string data);

    void SendKitchenOrderNotification<TData>(TData data);

    bool TrySendKitchenOrderNotification(string data);

    bool TrySendKitchenOrderNotification<TData>(TData data);

    TData GetKitchenOrderData<TData>(Guid kitchenOrderId, ExternalDataType dataType = ExternalDataType.Data,
        [CallerMemberName] string callingMethod = "") where TData : new();

    TData GetKitchenOrderData<TData>(IKitchenOrder kitchenOrder, ExternalDataType dataType = ExternalDataType.Data,
        bool internalOnly = false, [CallerMemberName] string callingMethod = "") where TData : new();

    string GetKitchenOrderDataString(IKitchenOrder kitchenOrder, ExternalDataType dataType = ExternalDataType.Data,
        bool internalOnly = false, [CallerMemberName] string callingMethod = "");

    bool IsSkipCar(Guid kitchenOrderId, [CallerMemberName] string callingMethod = "");

    DateTime? GetDateShown(IKitchenOrder kitchenOrder, bool internalOnly = true);

    string GetCashRegisterNumber(IKitchenOrder kitchenOrder);
}
