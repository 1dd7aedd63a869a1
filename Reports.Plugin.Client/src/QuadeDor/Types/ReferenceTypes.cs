namespace QuadeDor.Types
{
    /// <summary>
    /// How a link to a card opens it.
    /// </summary>
    public enum ReferenceToCardType { OpenModal, OpenInWindow }

    /// <summary>
    /// Which part of a signature a link shows.
    /// </summary>
    public enum ReferenceToSignDataType { SignImage, SignerName, SignerPosition, SignDataTime }

    /// <summary>
    /// Whose signature a link shows: the report's document or the object of the current item.
    /// </summary>
    public enum ReferenceToSignedObjectType { Document, CurrentItem }
}
