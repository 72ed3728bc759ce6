/*
 * Collects purchase details from a store product into one event object. With a null product, only
 * m_id is set and the other fields keep their defaults.
 */
using UnityEngine.Purchasing;

public class PurchaseEvent
{
    public string m_id;
    public Product m_product;

    public string m_productName;
    public decimal m_productPrice;

    public string m_transactionID;
    public string m_currencyCode;

    public string m_receipt;

    public PurchaseEvent(string p_id, Product p_product)
    {
        m_id = p_id;

        if (p_product != null)
        {
            m_product = p_product;
            m_transactionID = p_product.transactionID;
            m_productPrice = p_product.metadata.localizedPrice;
            m_productName = p_product.metadata.localizedTitle;
            m_currencyCode = p_product.metadata.isoCurrencyCode;
            m_receipt = p_product.receipt;
        }
    }
}
