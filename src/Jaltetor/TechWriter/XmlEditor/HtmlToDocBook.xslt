<?xml version="1.0" encoding="utf-8"?>
<!--
  The editor's HTML back to DocBook: the inverse of DocBookToHtml.xslt. The input is the body as
  XML (element names lower case). An element with db="name" becomes that DocBook element; the
  others map by tag. Carried attributes return to their names (a-x as a:x, xml-x as xml:x, d-x as
  x), in their order. An edited region (class bind-editable-annotated) gets a:type="annotated",
  a reset one (a-type="reset") a:type="reset". HTML the editor made (headings, lists, tables,
  links, fields, images) gets its DocBook form; other HTML keeps only its content.
-->
<xsl:stylesheet version="1.0"
  xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
  xmlns:d="http://docbook.org/ns/docbook"
  xmlns:a="http://www.w3.org/1999/xlink"
  xmlns:exsl="http://exslt.org/common"
  exclude-result-prefixes="exsl">

  <xsl:output method="xml" indent="no" omit-xml-declaration="yes"/>

  <xsl:param name="imageFolder" select="''"/>

  <xsl:variable name="folder">
    <xsl:value-of select="$imageFolder"/>
    <xsl:if test="$imageFolder != '' and substring($imageFolder, string-length($imageFolder)) != '/'">/</xsl:if>
  </xsl:variable>

  <!-- DocBook elements whose content is blocks: text typed straight into them becomes a para. -->
  <xsl:variable name="containers" select="' annotation article blockquote caution chapter cover important listitem note section sidebar simplesect tip warning '"/>

  <!-- Holds the xlink namespace, declared on the document element. -->
  <xsl:variable name="namespaces">
    <a:namespaces/>
  </xsl:variable>

  <xsl:template match="/">
    <xsl:apply-templates select="*/*" mode="document"/>
  </xsl:template>

  <xsl:template match="*[@db]" mode="document">
    <xsl:element name="{concat('d:', @db)}" namespace="http://docbook.org/ns/docbook">
      <xsl:copy-of select="exsl:node-set($namespaces)/*/namespace::a"/>
      <xsl:apply-templates select="." mode="content"/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="*" mode="document">
    <xsl:apply-templates select="."/>
  </xsl:template>

  <!-- The carried attributes, in their order; the region's a:type. -->
  <xsl:template name="attributes">
    <xsl:for-each select="@*">
      <xsl:choose>
        <xsl:when test="name() = 'a-type'">
          <xsl:attribute name="a:type" namespace="http://www.w3.org/1999/xlink">
            <xsl:call-template name="type"/>
          </xsl:attribute>
        </xsl:when>
        <xsl:when test="starts-with(name(), 'a-')">
          <xsl:attribute name="{concat('a:', substring-after(name(), 'a-'))}" namespace="http://www.w3.org/1999/xlink">
            <xsl:value-of select="."/>
          </xsl:attribute>
        </xsl:when>
        <xsl:when test="starts-with(name(), 'xml-')">
          <xsl:attribute name="{concat('xml:', substring-after(name(), 'xml-'))}" namespace="http://www.w3.org/XML/1998/namespace">
            <xsl:value-of select="."/>
          </xsl:attribute>
        </xsl:when>
        <xsl:when test="starts-with(name(), 'd-')">
          <xsl:attribute name="{substring-after(name(), 'd-')}">
            <xsl:value-of select="."/>
          </xsl:attribute>
        </xsl:when>
      </xsl:choose>
    </xsl:for-each>
    <xsl:if test="not(@a-type) and contains(concat(' ', @class, ' '), ' bind-editable-annotated ')">
      <xsl:attribute name="a:type" namespace="http://www.w3.org/1999/xlink">annotated</xsl:attribute>
    </xsl:if>
  </xsl:template>

  <xsl:template name="type">
    <xsl:choose>
      <xsl:when test=". = 'reset'">reset</xsl:when>
      <xsl:when test="contains(concat(' ', ../@class, ' '), ' bind-editable-annotated ')">annotated</xsl:when>
      <xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- One property of the style attribute. -->
  <xsl:template name="style">
    <xsl:param name="property"/>
    <xsl:value-of select="substring-before(substring-after(concat(';', translate(@style, ' ', ''), ';'), concat(';', $property, ':')), ';')"/>
  </xsl:template>

  <!-- An element's attributes, then its content. -->
  <xsl:template match="*" mode="content">
    <xsl:call-template name="attributes"/>
    <xsl:choose>
      <xsl:when test="contains($containers, concat(' ', @db, ' ')) or self::li or self::blockquote">
        <xsl:call-template name="blocks"/>
      </xsl:when>
      <xsl:otherwise>
        <xsl:apply-templates/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Content that must be blocks: each run of inline content becomes a para; white space
       between blocks stays. -->
  <xsl:template name="blocks">
    <xsl:for-each select="node()">
      <xsl:variable name="before" select="preceding-sibling::node()[not(self::text()) or normalize-space()][1]"/>
      <xsl:variable name="after" select="following-sibling::node()[not(self::text()) or normalize-space()][1]"/>
      <xsl:variable name="startsRun" select="not($before) or $before[self::p or self::pre or self::ul or self::ol or self::table or self::div or self::blockquote or self::h1 or self::h2 or self::h3 or self::h4 or self::h5 or self::h6 or self::li]"/>
      <xsl:choose>
        <xsl:when test="self::p or self::pre or self::ul or self::ol or self::table or self::div or self::blockquote or self::h1 or self::h2 or self::h3 or self::h4 or self::h5 or self::h6 or self::li">
          <xsl:apply-templates select="."/>
        </xsl:when>
        <xsl:when test="self::text() and not(normalize-space())">
          <xsl:if test="$startsRun or not($after) or $after[self::p or self::pre or self::ul or self::ol or self::table or self::div or self::blockquote or self::h1 or self::h2 or self::h3 or self::h4 or self::h5 or self::h6 or self::li]">
            <xsl:value-of select="."/>
          </xsl:if>
        </xsl:when>
        <xsl:when test="$startsRun">
          <d:para>
            <xsl:apply-templates select="." mode="run"/>
          </d:para>
        </xsl:when>
      </xsl:choose>
    </xsl:for-each>
  </xsl:template>

  <!-- A node of an inline run, then the rest of the run; white space ending the run is left to
       the blocks around it. -->
  <xsl:template match="node()" mode="run">
    <xsl:apply-templates select="."/>
    <xsl:variable name="next" select="following-sibling::node()[1]"/>
    <xsl:variable name="after" select="following-sibling::node()[not(self::text()) or normalize-space()][1]"/>
    <xsl:if test="$next and $after[not(self::p or self::pre or self::ul or self::ol or self::table or self::div or self::blockquote or self::h1 or self::h2 or self::h3 or self::h4 or self::h5 or self::h6 or self::li)]">
      <xsl:apply-templates select="$next" mode="run"/>
    </xsl:if>
  </xsl:template>

  <!-- Elements that came from DocBook as they are. -->
  <xsl:template match="*[@db]">
    <xsl:element name="{concat('d:', @db)}" namespace="http://docbook.org/ns/docbook">
      <xsl:apply-templates select="." mode="content"/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="p">
    <d:para>
      <xsl:variable name="align">
        <xsl:call-template name="style">
          <xsl:with-param name="property" select="'text-align'"/>
        </xsl:call-template>
      </xsl:variable>
      <xsl:if test="$align = 'center' or $align = 'right'">
        <xsl:attribute name="role"><xsl:value-of select="$align"/></xsl:attribute>
      </xsl:if>
      <xsl:apply-templates select="." mode="content"/>
    </d:para>
  </xsl:template>

  <xsl:template match="h1 | h2 | h3 | h4 | h5 | h6">
    <d:bridgehead renderas="{concat('sect', translate(substring(local-name(), 2), '6', '5'))}">
      <xsl:apply-templates select="." mode="content"/>
    </d:bridgehead>
  </xsl:template>

  <xsl:template match="div[@class = 'othertitle']">
    <d:bridgehead renderas="other" otherrenderas="title">
      <xsl:apply-templates select="." mode="content"/>
    </d:bridgehead>
  </xsl:template>

  <xsl:template match="pre">
    <d:programlisting>
      <xsl:apply-templates select="." mode="content"/>
    </d:programlisting>
  </xsl:template>

  <xsl:template match="blockquote">
    <d:blockquote>
      <xsl:apply-templates select="." mode="content"/>
    </d:blockquote>
  </xsl:template>

  <xsl:template match="b | strong">
    <d:emphasis role="strong">
      <xsl:apply-templates select="." mode="content"/>
    </d:emphasis>
  </xsl:template>

  <xsl:template match="i | em">
    <d:emphasis>
      <xsl:apply-templates select="." mode="content"/>
    </d:emphasis>
  </xsl:template>

  <xsl:template match="sub">
    <d:subscript>
      <xsl:apply-templates select="." mode="content"/>
    </d:subscript>
  </xsl:template>

  <xsl:template match="sup">
    <d:superscript>
      <xsl:apply-templates select="." mode="content"/>
    </d:superscript>
  </xsl:template>

  <!-- A link to "#id" is a linkend; any other address an xlink href. -->
  <xsl:template match="a">
    <d:link>
      <xsl:choose>
        <xsl:when test="starts-with(@href, '#')">
          <xsl:attribute name="linkend"><xsl:value-of select="substring(@href, 2)"/></xsl:attribute>
        </xsl:when>
        <xsl:when test="@href and not(@a-href)">
          <xsl:attribute name="a:href" namespace="http://www.w3.org/1999/xlink"><xsl:value-of select="@href"/></xsl:attribute>
        </xsl:when>
      </xsl:choose>
      <xsl:apply-templates select="." mode="content"/>
    </d:link>
  </xsl:template>

  <xsl:template match="ul">
    <d:itemizedlist>
      <xsl:apply-templates select="." mode="content"/>
    </d:itemizedlist>
  </xsl:template>

  <xsl:template match="ol">
    <d:orderedlist>
      <xsl:if test="@type">
        <xsl:attribute name="numeration">
          <xsl:choose>
            <xsl:when test="@type = 'I'">upperroman</xsl:when>
            <xsl:when test="@type = 'i'">lowerroman</xsl:when>
            <xsl:when test="@type = 'A'">upperalpha</xsl:when>
            <xsl:when test="@type = 'a'">loweralpha</xsl:when>
            <xsl:otherwise>arabic</xsl:otherwise>
          </xsl:choose>
        </xsl:attribute>
      </xsl:if>
      <xsl:apply-templates select="." mode="content"/>
    </d:orderedlist>
  </xsl:template>

  <xsl:template match="li">
    <d:listitem>
      <xsl:apply-templates select="." mode="content"/>
    </d:listitem>
  </xsl:template>

  <xsl:template match="table">
    <d:informaltable>
      <xsl:apply-templates select="." mode="content"/>
    </d:informaltable>
  </xsl:template>

  <!-- The editor keeps columns in a colgroup; DocBook has them straight in the table. -->
  <xsl:template match="colgroup">
    <xsl:apply-templates select="col"/>
  </xsl:template>

  <xsl:template match="col">
    <d:col>
      <xsl:if test="@width">
        <xsl:attribute name="width"><xsl:value-of select="@width"/></xsl:attribute>
      </xsl:if>
      <xsl:call-template name="attributes"/>
    </d:col>
  </xsl:template>

  <xsl:template match="thead | tbody | tfoot | tr | th | td">
    <xsl:element name="{concat('d:', local-name())}" namespace="http://docbook.org/ns/docbook">
      <xsl:apply-templates select="." mode="content"/>
    </xsl:element>
  </xsl:template>

  <!-- An image inside its media object is that object's image object; an image on its own gets
       a media object. -->
  <xsl:template match="span[@db = 'mediaobject']" priority="1">
    <d:mediaobject>
      <xsl:call-template name="attributes"/>
      <xsl:if test="img[@alt != '']">
        <d:alt><xsl:value-of select="img[@alt != ''][1]/@alt"/></d:alt>
      </xsl:if>
      <xsl:apply-templates/>
    </d:mediaobject>
  </xsl:template>

  <xsl:template match="img">
    <xsl:choose>
      <xsl:when test="parent::span[@db = 'mediaobject']">
        <xsl:call-template name="imageobject"/>
      </xsl:when>
      <xsl:otherwise>
        <d:mediaobject>
          <xsl:if test="@alt != ''">
            <d:alt><xsl:value-of select="@alt"/></d:alt>
          </xsl:if>
          <xsl:call-template name="imageobject"/>
        </d:mediaobject>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="imageobject">
    <xsl:variable name="width">
      <xsl:call-template name="style">
        <xsl:with-param name="property" select="'width'"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="height">
      <xsl:call-template name="style">
        <xsl:with-param name="property" select="'height'"/>
      </xsl:call-template>
    </xsl:variable>
    <xsl:variable name="align">
      <xsl:call-template name="style">
        <xsl:with-param name="property" select="'text-align'"/>
      </xsl:call-template>
    </xsl:variable>
    <d:imageobject>
      <xsl:for-each select="@*[starts-with(name(), 'io-')]">
        <xsl:attribute name="{substring-after(name(), 'io-')}"><xsl:value-of select="."/></xsl:attribute>
      </xsl:for-each>
      <d:imagedata>
        <xsl:attribute name="fileref">
          <xsl:choose>
            <xsl:when test="$folder != '' and starts-with(@src, $folder)"><xsl:value-of select="substring-after(@src, $folder)"/></xsl:when>
            <xsl:otherwise><xsl:value-of select="@src"/></xsl:otherwise>
          </xsl:choose>
        </xsl:attribute>
        <xsl:if test="$width != ''">
          <xsl:attribute name="contentwidth"><xsl:value-of select="$width"/></xsl:attribute>
        </xsl:if>
        <xsl:if test="$height != ''">
          <xsl:attribute name="contentdepth"><xsl:value-of select="$height"/></xsl:attribute>
        </xsl:if>
        <xsl:if test="$align != ''">
          <xsl:attribute name="align"><xsl:value-of select="$align"/></xsl:attribute>
        </xsl:if>
        <xsl:call-template name="attributes"/>
      </d:imagedata>
    </d:imageobject>
  </xsl:template>

  <xsl:template match="br">
    <xsl:processing-instruction name="lb"/>
  </xsl:template>

  <xsl:template match="span[@class = 'field']">
    <xsl:processing-instruction name="twfield">
      <xsl:value-of select="concat('name=&quot;', @type, '&quot; description=&quot;', @title, '&quot;')"/>
    </xsl:processing-instruction>
  </xsl:template>

  <!-- Any other HTML keeps only its content. -->
  <xsl:template match="*">
    <xsl:apply-templates/>
  </xsl:template>
</xsl:stylesheet>
