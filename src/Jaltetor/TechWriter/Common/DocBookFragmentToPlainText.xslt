<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns the article that CommentBlock.WriteContentTo writes into plain text, in the form that
  CommentBlock.FromPlainText reads back: paragraphs are separated by one blank line and a line
  break (<?lb?>) is a new line. So the summary is the first paragraph and the remarks follow.
  Parameters, enumeration values, columns and exceptions are written one a line as
  "name: text". List items start with "- " or their number, table cells are separated by tabs.
-->
<xsl:stylesheet version="1.0"
  xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
  xmlns:d="http://docbook.org/ns/docbook">

  <xsl:output method="text"/>

  <xsl:template match="/">
    <xsl:variable name="text">
      <xsl:apply-templates select="d:article/d:section"/>
    </xsl:variable>
    <xsl:call-template name="trim">
      <xsl:with-param name="text">
        <xsl:call-template name="squeeze">
          <xsl:with-param name="text" select="string($text)"/>
        </xsl:call-template>
      </xsl:with-param>
    </xsl:call-template>
  </xsl:template>

  <!-- Blocks are written with blank lines on both sides; here each run of blank lines becomes one. -->
  <xsl:template name="squeeze">
    <xsl:param name="text"/>
    <xsl:choose>
      <xsl:when test="contains($text, '&#10;&#10;&#10;')">
        <xsl:call-template name="squeeze">
          <xsl:with-param name="text" select="concat(substring-before($text, '&#10;&#10;&#10;'), '&#10;&#10;', substring-after($text, '&#10;&#10;&#10;'))"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$text"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Removes line breaks and spaces at the start and at the end. -->
  <xsl:template name="trim">
    <xsl:param name="text"/>
    <xsl:choose>
      <xsl:when test="$text != '' and normalize-space(substring($text, 1, 1)) = ''">
        <xsl:call-template name="trim">
          <xsl:with-param name="text" select="substring($text, 2)"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:when test="$text != '' and normalize-space(substring($text, string-length($text))) = ''">
        <xsl:call-template name="trim">
          <xsl:with-param name="text" select="substring($text, 1, string-length($text) - 1)"/>
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$text"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="d:section[@role = 'summary' or @role = 'remarks' or @role = 'example' or @role = 'returns']">
    <xsl:text>&#10;&#10;</xsl:text>
    <xsl:apply-templates/>
    <xsl:text>&#10;&#10;</xsl:text>
  </xsl:template>

  <xsl:template match="d:section[@role = 'params' or @role = 'enums' or @role = 'columns' or @role = 'exceptions']">
    <xsl:text>&#10;&#10;</xsl:text>
    <xsl:for-each select="d:section">
      <xsl:value-of select="d:title"/>
      <xsl:text>: </xsl:text>
      <xsl:apply-templates select="node()[not(self::d:title)]" mode="flat"/>
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
    <xsl:text>&#10;</xsl:text>
  </xsl:template>

  <!-- Text keeps its words; line breaks in it are only layout. -->
  <xsl:template match="text()">
    <xsl:value-of select="translate(., '&#9;&#10;&#13;', '   ')"/>
  </xsl:template>

  <xsl:template match="text()" mode="flat">
    <xsl:value-of select="translate(., '&#9;&#10;&#13;', '   ')"/>
  </xsl:template>

  <xsl:template match="processing-instruction('lb')">
    <xsl:text>&#10;</xsl:text>
  </xsl:template>

  <xsl:template match="processing-instruction('lb')" mode="flat">
    <xsl:text> </xsl:text>
  </xsl:template>

  <xsl:template match="d:para | d:bridgehead">
    <xsl:text>&#10;&#10;</xsl:text>
    <xsl:apply-templates/>
    <xsl:text>&#10;&#10;</xsl:text>
  </xsl:template>

  <xsl:template match="d:programlisting">
    <xsl:text>&#10;&#10;</xsl:text>
    <xsl:value-of select="."/>
    <xsl:text>&#10;&#10;</xsl:text>
  </xsl:template>

  <!-- Inside a list item, a table cell or a "name: text" line, blocks follow one another on one line. -->
  <xsl:template match="d:para | d:programlisting | d:bridgehead" mode="flat">
    <xsl:apply-templates mode="flat"/>
    <xsl:if test="following-sibling::*">
      <xsl:text> </xsl:text>
    </xsl:if>
  </xsl:template>

  <xsl:template match="d:itemizedlist | d:simplelist | d:orderedlist">
    <xsl:text>&#10;&#10;</xsl:text>
    <xsl:for-each select="d:listitem | d:member">
      <xsl:choose>
        <xsl:when test="parent::d:orderedlist[@startingnumber]">
          <xsl:value-of select="position() - 1 + ../@startingnumber"/>
          <xsl:text>. </xsl:text>
        </xsl:when>
        <xsl:when test="parent::d:orderedlist">
          <xsl:value-of select="position()"/>
          <xsl:text>. </xsl:text>
        </xsl:when>
        <xsl:otherwise>- </xsl:otherwise>
      </xsl:choose>
      <xsl:apply-templates mode="flat"/>
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
    <xsl:text>&#10;</xsl:text>
  </xsl:template>

  <xsl:template match="d:variablelist">
    <xsl:text>&#10;&#10;</xsl:text>
    <xsl:for-each select="d:varlistentry">
      <xsl:apply-templates select="d:term" mode="flat"/>
      <xsl:text>: </xsl:text>
      <xsl:apply-templates select="d:listitem" mode="flat"/>
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
    <xsl:text>&#10;</xsl:text>
  </xsl:template>

  <xsl:template match="d:informaltable">
    <xsl:text>&#10;&#10;</xsl:text>
    <xsl:for-each select=".//d:tr">
      <xsl:for-each select="d:th | d:td">
        <xsl:apply-templates mode="flat"/>
        <xsl:if test="following-sibling::*">
          <xsl:text>&#9;</xsl:text>
        </xsl:if>
      </xsl:for-each>
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
    <xsl:text>&#10;</xsl:text>
  </xsl:template>

  <xsl:template match="d:informaltable | d:itemizedlist | d:simplelist | d:orderedlist | d:variablelist" mode="flat">
    <xsl:apply-templates select=".//text() | .//processing-instruction('lb')" mode="flat"/>
  </xsl:template>

</xsl:stylesheet>
