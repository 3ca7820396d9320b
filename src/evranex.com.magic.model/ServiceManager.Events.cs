/*
 * Holds the per-instance state of ServiceManager and exposes its notifications as events with
 * explicit add and remove accessors. Each accessor adds or removes a subscriber on a private
 * delegate field, so the public event and the stored delegate are one list seen two ways. An event
 * with custom accessors cannot be invoked by its own name, so from inside the class it can only be
 * raised by invoking its field. A field stays null until its first subscriber arrives and becomes
 * null again when the last one leaves, so any invocation must check for null first. The static
 * instance field is shared by the whole process, while the dictionary and handler fields belong to
 * each object.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using csecure.com.security;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.vo;
namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        /// <summary>
        /// Being const, 30 is fixed into every use at compile time, and it belongs to the type
        /// rather than to any instance.
        /// </summary>
        const int RECONNECTION_FREE_BOOKS_ATTEMPTS = 30;
        /// <summary>
        /// Download bookkeeping: the string and array fields start null and the two int counters
        /// start at zero until assigned.
        /// </summary>
        private string _strUndownloadedProducts;
        private string _strDownloadedProducts;
        private string[] _arrThumbnailsToDownload;
        private int _iTotalDownloadedThumbnails;
        private int _iTotalThumbnailsToDownload;
        /// <summary>
        /// Static, so one reference is shared by every ServiceManager object and every thread in
        /// the process; it is null until some code assigns it.
        /// </summary>
        private static ServiceManager _objInstance;
        /// <summary>
        /// Null until a thread is assigned.
        /// </summary>
        private Thread _thrdStartDownload;
        private SecurityManager _objContentSecurer;

        private UserType _objUserType;


        /// <summary>
        /// Created with each object, so it is not null after construction. The default string
        /// comparer is case-sensitive. Add with a key that is already present throws, while the
        /// indexer overwrites the old value.
        /// </summary>
        private Dictionary<string, MyResource> myResourcesDict = new Dictionary<string, MyResource>();

        /// <summary>
        /// Backing stores for the events below, each holding a multicast delegate. += appends a
        /// subscriber and -= removes the last matching one. Removing a handler that was never added
        /// leaves the field unchanged.
        /// </summary>
        private EventHandler<ProductAddedEventArgs> productAddedHandler;
        private EventHandler<ProductInfoReceivedEventArgs> productsInfoReceivedHandler;
        private EventHandler<RestServiceResponseEventArgs> getTokenResponseHandler;
        private EventHandler<RestServiceResponseEventArgs> garletixGetTokenResponseHandler;
        private EventHandler<RestServiceResponseEventArgs> notificationReadStatusHandler;
        private EventHandler<RestServiceResponseEventArgs> learnerProductsHandler;
        private EventHandler<RestServiceResponseEventArgs> notificationsHandler;
        private EventHandler<RestServiceResponseEventArgs> updateProductDataHandler;
        private EventHandler<RestServiceResponseEventArgs> productDataSyncHandler;
        private EventHandler<RestServiceResponseEventArgs> fetchProfileImageResponseHandler;
        private EventHandler<RestServiceResponseEventArgs> masterKeyHandler;
        private EventHandler<SynchronizeErrorEventArgs> synchronizeErrorHandler;
        private EventHandler<RestServiceResponseEventArgs> firstCheckResponseHandler;
        private EventHandler<RestServiceResponseEventArgs> companyCheckResponseHandler;
        private EventHandler synchronizeCompleteHandler;
        private EventHandler profileImageDownloadCompleteHandler;
        private EventHandler deleteExpiredProductsHandler;
        private EventHandler savePersistentLogInDataHandler;
        private EventHandler<LogOutEventArgs> logOutHandler;
        private EventHandler hideLogInScreenHandler;
        private EventHandler<RestServiceResponseEventArgs> assessmentAssignmentCountHandler;
        private EventHandler<RestServiceResponseEventArgs> forgetPasswordHandler;
        private EventHandler<RestServiceResponseEventArgs> productResourcesHandler;
        private EventHandler<RestServiceResponseEventArgs> productResourcesSubmitToTeacherHandler;
        private EventHandler<RestServiceResponseEventArgs> deleteProductResourceHandler;
        private EventHandler<RestServiceResponseEventArgs> filterInfoFetchedHandler;
        private EventHandler<RestServiceResponseEventArgs> validateTokenHandler;
        private EventHandler<RestServiceResponseEventArgs> externalLinkHandler;
        private EventHandler<RestServiceResponseEventArgs> analyticsBookReadStatusHandler;
        private EventHandler<RestServiceResponseEventArgs> analyticsDetailsHandler;
        private EventHandler<RestServiceResponseEventArgs> tenantDomainConfigInfoHandler;
        private EventHandler<RestServiceResponseEventArgs> tenantModuleConfigInfoHandler;
        private EventHandler contentThemeDownloadHandler;


        /// <summary>
        /// If the same handler is subscribed twice, it runs twice each time the event is raised,
        /// and one removal takes away only one of those copies.
        /// </summary>
        public event EventHandler<ProductAddedEventArgs> ProductAdded
        {
            add { productAddedHandler += value; }
            remove { productAddedHandler -= value; }
        }
        public event EventHandler<ProductInfoReceivedEventArgs> ProductsInfoReceived
        {
            add { productsInfoReceivedHandler += value; }
            remove { productsInfoReceivedHandler -= value; }
        }
        public event EventHandler<RestServiceResponseEventArgs> OnGetTokenResponseReceived
        {
            add { getTokenResponseHandler += value; }
            remove { getTokenResponseHandler -= value; }
        }
        /// <summary>
        /// Backed by garletixGetTokenResponseHandler, which is separate from the token event above,
        /// so subscribers to one are not called for the other.
        /// </summary>
        public event EventHandler<RestServiceResponseEventArgs> OnGarletixGetTokenResponseReceived
        {
            add { garletixGetTokenResponseHandler += value; }
            remove { garletixGetTokenResponseHandler -= value; }
        }
        public event EventHandler<RestServiceResponseEventArgs> NotificationReadStatusUpdatedResponseReceived
        {
            add { notificationReadStatusHandler += value; }
            remove { notificationReadStatusHandler -= value; }
        }
        public event EventHandler<RestServiceResponseEventArgs> LearnerProductsResponseReceived
        {
            add { learnerProductsHandler += value; }
            remove { learnerProductsHandler -= value; }
        }
        public event EventHandler<RestServiceResponseEventArgs> NotificationsResponseReceived
        {
            add { notificationsHandler += value; }
            remove { notificationsHandler -= value; }
        }
        public event EventHandler<RestServiceResponseEventArgs> UpdateProductDataResponseRecieved
        {
            add { updateProductDataHandler += value; }
            remove { updateProductDataHandler -= value; }
        }
        public event EventHandler<RestServiceResponseEventArgs> SyncProductDataWithServerResponseRecieved
        {
            add { productDataSyncHandler += value; }
            remove { productDataSyncHandler -= value; }
        }
        public event EventHandler<RestServiceResponseEventArgs> FetchProfileImageResponseReceived
        {
            add { fetchProfileImageResponseHandler += value; }
            remove { fetchProfileImageResponseHandler -= value; }
        }
        public event EventHandler<RestServiceResponseEventArgs> OnMasterKeyReceived
        {
            add { masterKeyHandler += value; }
            remove { masterKeyHandler -= value; }
        }
        public event EventHandler<SynchronizeErrorEventArgs> OnSynchronizeError
        {
            add { synchronizeErrorHandler += value; }
            remove { synchronizeErrorHandler -= value; }
        }
        /// <summary>
        /// The backing field here is firstCheckResponseHandler, so the event name and field name
        /// differ; trace by the field name when looking for where this event is raised.
        /// </summary>
        public event EventHandler<RestServiceResponseEventArgs> GetGarletixCheckResponseReceived
        {
            add { firstCheckResponseHandler += value; }
            remove { firstCheckResponseHandler -= value; }
        }
        public event EventHandler<RestServiceResponseEventArgs> GetCompanyResponseReceived
        {
            add { companyCheckResponseHandler += value; }
            remove { companyCheckResponseHandler -= value; }
        }

        /// <summary>
        /// This event and the next three use the non-generic EventHandler, so their handlers get a
        /// plain EventArgs with no typed payload.
        /// </summary>
        public event EventHandler OnSynchronizeComplete
        {
            add { synchronizeCompleteHandler += value; }
            remove { synchronizeCompleteHandler -= value; }
        }
        public event EventHandler ProfileImageDownloadComplete
        {
            add { profileImageDownloadCompleteHandler += value; }
            remove { profileImageDownloadCompleteHandler -= value; }
        }
        public event EventHandler DeleteExpiredProducts
        {
            add { deleteExpiredProductsHandler += value; }
            remove { deleteExpiredProductsHandler -= value; }
        }
        public event EventHandler SavePersistentLogInData
        {
            add { savePersistentLogInDataHandler += value; }
            remove { savePersistentLogInDataHandler -= value; }
        }
        /// <summary>
        /// Unlike its neighbours, this event carries LogOutEventArgs, so its handlers receive a
        /// typed payload.
        /// </summary>
        public event EventHandler<LogOutEventArgs> LogOut
        {
            add { logOutHandler += value; }
            remove { logOutHandler -= value; }
        }

        /// <summary>
        /// Backed by hideLogInScreenHandler; like the others, that field is null while the event
        /// has no subscribers.
        /// </summary>
        public event EventHandler HideLogInScreenEvent
        {
            add { hideLogInScreenHandler += value; }
            remove { hideLogInScreenHandler -= value; }
        }
    }
}
