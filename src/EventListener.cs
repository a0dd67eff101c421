using System;

namespace InsuranceApp
{
    class EventListener
    {
        private ServerCommunication serv;
        private MainPage senderPage;
        public EventListener(Object setServ, Object setSender)
        {
            serv = setServ as ServerCommunication;
            senderPage = setSender as MainPage;
        
            serv.NotificationEvent += new NotificationEventHandler(servChanged);
            serv.ConfirmationEvent += new NotificationEventHandler(servConfirmed);
            serv.DeletionEvent += new NotificationEventHandler(servDeleted);
            serv.ErrorEvent += new NotificationEventHandler(servError);
        }

        //Methods to be used when events are listened
        private void servChanged(Object sender, EventArgs e)
        {
            senderPage.setPrice(serv.getPrice(), serv.getCurrency());
        }

        private void servConfirmed(Object sender, EventArgs e)
        {
            senderPage.orderConfirmation(serv.getId());
        }

        private void servDeleted(Object sender, EventArgs e)
        {
            senderPage.orderDeleted();
        }

        private void servError(Object sender, EventArgs e)
        {
            senderPage.inputError(serv.getError());
        }
    }
}
