namespace LitS3 {
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.6.3037.0")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://s3.amazonaws.com/doc/2006-03-01/")]
    public enum CannedAcl {
        
        /// <remarks/>
        Private,
        
        /// <remarks/>
        PublicRead,
        
        /// <remarks/>
        PublicReadWrite,
        
        /// <remarks/>
        AuthenticatedRead,
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.6.3037.0")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://s3.amazonaws.com/doc/2006-03-01/")]
    public enum MetadataDirective {
        
        /// <remarks/>
        Automatic,
        
        /// <remarks/>
        Copy,
        
        /// <remarks/>
        Replace,
    }
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.6.3037.0")]
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://s3.amazonaws.com/doc/2006-03-01/")]
    public enum BucketAccess {
        
        /// <remarks/>
        Accessible,
        
        /// <remarks/>
        NotAccessible,
        
        /// <remarks/>
        NoSuchBucket,
    }
}
