/*
 * Relays the server object's four events to the page it was created with. Each handler reads the
 * latest result from the server object and passes it to whichever page field is set.
 */
using System;

namespace InsuranceApp
{
    class EventListener
    {
        private ServerCommunication serv;
        private MainPage senderPage;
        private CalcPage calcPage;
        public EventListener(Object setServ, Object setSender)
        {
            // If setServ is not a ServerCommunication, serv is null and the subscriptions below
            // throw.
            serv = setServ as ServerCommunication;
            senderPage = setSender as MainPage;
            // Both casts are tried, and a sender of another type leaves that field null; the
            // handlers skip null fields through ?.
            calcPage = setSender as CalcPage;
        
            serv.NotificationEvent += new NotificationEventHandler(servChanged);
            serv.ConfirmationEvent += new NotificationEventHandler(servConfirmed);
            serv.DeletionEvent += new NotificationEventHandler(servDeleted);
            serv.ErrorEvent += new NotificationEventHandler(servError);
        }

        //Methods to be used when events are listened
        private void servChanged(Object sender, EventArgs e)
        {
            senderPage?.setPrice(serv.getPrice(), serv.getCurrency());
            // CalcPage gets the price without the currency.
            calcPage?.setPrice(serv.getPrice());
        }

        private void servConfirmed(Object sender, EventArgs e)
        {
            senderPage?.orderConfirmation(serv.getId());
            calcPage?.orderConfirmation(serv.getId());
        }

        private void servDeleted(Object sender, EventArgs e)
        {
            senderPage?.orderDeleted();
            calcPage?.orderDeleted();
        }

        private void servError(Object sender, EventArgs e)
        {
            // Errors reach only a MainPage; a CalcPage is not told.
            senderPage?.inputError(serv.getError());
        }
    }
}
